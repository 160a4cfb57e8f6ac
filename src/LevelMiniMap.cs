/*
 * Draws a minimap of the generated grid as a UI grid of image cells. OnDataGenerated builds one
 * cell per grid location, with an icon by room type and fully transparent, then reveals the start
 * room. Each Entered room event shows the entered room's doors and neighbours and slides the grid
 * to centre it. Visited cells turn white, and neighbours seen through a door take the hidden or
 * revealed tint from Config.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelMiniMap : AppBase, IReactToRoom, IRecieveLevelData
{
    [SerializeField]
    GridLayoutGroup gridLayout;
    [SerializeField]
    DrawGenerationDebugData dataTemplate;
    /// <summary>
    /// Cells and explored flags use the same [y, x] indexing as the room grid.
    /// </summary>
    DrawGenerationDebugData[,] data;
    IntVector2 gridSize;
    RoomData[,] roomData;
    bool[,] exploredRooms;
    RectTransform gridRect;

    #region Sprites
    [SerializeField]
    Sprite sprite_MinimapIconTreasure;
    [SerializeField]
    Sprite sprite_MinimapIconStart;
    [SerializeField]
    Sprite sprite_MinimapIconBoss;
    [SerializeField]
    Sprite sprite_MinimapIconGauntlet;
    [SerializeField]
    Sprite sprite_MinimapIconShop;
    #endregion

    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {

    }

    public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type)
    {
        switch (_event)
        {
            case ERoomEvent.Entered:
                RevealNeighboringRooms(_gridPos);
                FocusLocation(_gridPos, false);
                break;
        }
    }

    public void OnDataGenerated(RoomData[,] _roomData, System.Random _rnd, string _seed, IntVector2 _startLocation)
    {
        // GetLength(1) is the width and GetLength(0) the height, because RoomData grids are stored
        // [y, x].
        gridSize = new IntVector2(_roomData.GetLength(1), _roomData.GetLength(0));
        exploredRooms = new bool[gridSize.y, gridSize.x];
        gridRect = gridLayout.GetComponent<RectTransform>();
        gridRect.sizeDelta = new Vector2(gridLayout.cellSize.x * gridSize.x, gridLayout.cellSize.y * gridSize.y);
        data = new DrawGenerationDebugData[gridSize.y, gridSize.x];
        // One cell per column in each row, with cells created row by row below, puts each cell at
        // its grid position in the layout.
        gridLayout.constraintCount = gridSize.x;
        roomData = _roomData;
        for (int i = 0; i < gridSize.y; i++)
        {
            for (int j = 0; j < gridSize.x; j++)
            {
                data[i, j] = Instantiate<DrawGenerationDebugData>(dataTemplate, gridLayout.transform);
                data[i, j].gameObject.SetActive(true);
                // Cells start transparent, so rooms stay invisible until revealed or focused;
                // Battle and Secret rooms keep the template's sprite.
                data[i, j].image.color = new Color(0, 0, 0, 0);
                switch (_roomData[i, j].roomType)
                {
                    case RoomType.Start:
                        data[i, j].image.sprite = sprite_MinimapIconStart;
                        break;
                    case RoomType.Battle:
                        break;
                    case RoomType.Treasure:
                        data[i, j].image.sprite = sprite_MinimapIconTreasure;
                        break;
                    case RoomType.Secret:
                        break;
                    case RoomType.Gauntlet:
                        data[i, j].image.sprite = sprite_MinimapIconGauntlet;
                        break;
                    case RoomType.Boss:
                        data[i, j].image.sprite = sprite_MinimapIconBoss;
                        break;
                    case RoomType.Shop:
                        data[i, j].image.sprite = sprite_MinimapIconShop;
                        break;
                }
            }
        }
        RevealNeighboringRooms(_startLocation);
        FocusLocation(_startLocation, true);
    }

    /// <summary>
    /// Moves the grid so the cell's centre sits at the anchor: x becomes -cellWidth * (x + 0.5) and
    /// y becomes cellHeight * (y + 0.5), so with 20-pixel cells column 2 gives -50. The move and
    /// the fade to white each take 0.15 seconds, and the cell is marked explored.
    /// </summary>
    void FocusLocation(IntVector2 _location, bool _instant)
    {
        Vector2 _position;
        _position.x = gridLayout.cellSize.x * -(_location.x + 1) + (gridLayout.cellSize.x / 2f);
        _position.y = (gridLayout.cellSize.y * +(_location.y + 1)) - (gridLayout.cellSize.y / 2f);

        gridRect.DOAnchorPos(_position, 0.15f);

        data[_location.y, _location.x].image.DOColor(Color.white, 0.15f);
        exploredRooms[_location.y, _location.x] = true;
    }

    /// <summary>
    /// With _checkIfEmpty set, a location passes only if its room is not Empty.
    /// </summary>
    bool IsValidLocation(IntVector2 _location, bool _checkIfEmpty)
    {
        if (_location.x < gridSize.x + 1 && _location.x >= 0 && _location.y < gridSize.y + 1 && _location.y >= 0)
        {
            if (_checkIfEmpty)
            {
                if (roomData[_location.y, _location.x].roomType != RoomType.Empty)
                {
                    return true;
                }
            }
            else
                return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the given cell's door markers to match its doors, then tints each neighbour behind an
    /// open door. Top steps to the previous row and Down to the next.
    /// </summary>
    public void RevealNeighboringRooms(IntVector2 _location)
    {
        bool[] _doors = roomData[_location.y, _location.x].doors;
        for (int i = 0; i < _doors.Length; i++)
        {
            data[_location.y, _location.x].doorImages[i].gameObject.SetActive(_doors[i]);
        }

        for (int i = 0; i < _doors.Length; i++)
        {
            if (_doors[i])
            {
                if (i == (int)EDirection.Left)
                {
                    DisplayRoom(_location + new IntVector2(-1, 0), false);
                }
                if (i == (int)EDirection.Top)
                {
                    DisplayRoom(_location + new IntVector2(0, -1), false);
                }
                if (i == (int)EDirection.Right)
                {
                    DisplayRoom(_location + new IntVector2(1, 0), false);
                }
                if (i == (int)EDirection.Down)
                {
                    DisplayRoom(_location + new IntVector2(0, 1), false);
                }
            }
        }
    }

    /// <summary>
    /// Explored neighbours get the revealed colour and unexplored ones the hidden colour; Empty
    /// cells are left as they are.
    /// </summary>
    public void DisplayRoom(IntVector2 _loc, bool _fully)
    {
        if (IsValidLocation(_loc, true))
        {
            if (!exploredRooms[_loc.y, _loc.x])
            {
                data[_loc.y, _loc.x].image.color = Config.minimapHiddenColor;
            }
            else
            {
                data[_loc.y, _loc.x].image.color = Config.minimapRevealedColor;
            }
        }
    }

}
