/// <summary>
/// One cell of the generated floor grid: its location, room type, crucial path flag and its four
/// doors, indexed by EDirection.
/// </summary>
[System.Serializable]
public class RoomData
{
    public IntVector2 location;
    public RoomType roomType;
    public bool crucialPath;
    public bool[] doors = new bool[4];

    /// <summary>
    /// Opens the door on the side of the given direction, as IntVector2.Direction gives it from
    /// this room towards its neighbour.
    /// </summary>
    public void SetDoor(IntVector2 _direction)
    {
        if (_direction.x == -1 && _direction.y == 0)
        {
            doors[(int)EDirection.Left] = true;
        }
        else if (_direction.x == 0 && _direction.y == -1)
        {
            doors[(int)EDirection.Top] = true;
        }
        else if (_direction.x == 1 && _direction.y == 0)
        {
            doors[(int)EDirection.Right] = true;
        }
        else if (_direction.x == 0 && _direction.y == 1)
        {
            doors[(int)EDirection.Down] = true;
        }
    }

    public bool HasDoors()
    {
        return GetActiveDoorCount() > 0;
    }

    public int GetActiveDoorCount()
    {
        int count = 0;
        for (int i = 0; i < doors.Length; i++)
        {
            if (doors[i])
            {
                count++;
            }
        }

        return count;
    }
}
