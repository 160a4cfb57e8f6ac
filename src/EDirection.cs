/// <summary>
/// Indexes of RoomData.doors: Left is (-1, 0), Top (0, -1), Right (1, 0) and Down (0, 1).
/// </summary>
public enum EDirection
{
    Left,
    Top,
    Right,
    Down
}
