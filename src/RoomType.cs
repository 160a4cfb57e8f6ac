/// <summary>
/// Kind of a generated room; Empty (the default) marks a grid cell without a room.
/// </summary>
public enum RoomType
{
    Empty,
    Start,
    Battle,
    Treasure,
    Secret,
    Gauntlet,
    Boss,
    Shop,
    Reward
}
