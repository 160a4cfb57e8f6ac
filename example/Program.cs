// The start: does the engine's part (boot, scenes, frames) and has the game build the floors of
// the seeds and floors given on the command line, printing each grid and where the player stands.
using System;
using System.Text;
using UnityEngine;

public static class Program
{
    public static int Main(string[] _args)
    {
        if (_args.Length == 0 || _args.Length % 2 != 0)
        {
            _args = new[] { "SEED1234", "0" };
            Console.WriteLine("usage: example SEED FLOOR [SEED FLOOR ...] (no arguments: SEED1234 0)");
        }

        EngineHost.Boot(typeof(Player).Assembly);
        DungeonScenes.Register();

        for (int i = 0; i < _args.Length; i += 2)
        {
            Player _player = BuildFloor(_args[i], int.Parse(_args[i + 1]));
            if (_player == null)
            {
                Console.WriteLine("the floor was not built");
                return 1;
            }
            Console.WriteLine(Describe(UnityEngine.Object.FindObjectOfType<LevelDataGenerator>(), _player));
        }
        return 0;
    }

    /// <summary>
    /// Has Module_Dungeon load dungeon 0 at the floor with the seed, and steps frames until the
    /// new floor's player has spawned.
    /// </summary>
    public static Player BuildFloor(string _seed, int _floor)
    {
        Player _last = UnityEngine.Object.FindObjectOfType<Player>();
        ModuleManager.instance.GetModule<Module_Dungeon>().LoadDungeon(
            new Module_Dungeon.DungeonConfiguration(0, _floor, 1, 1, _seed));
        Player _player = null;
        EngineHost.StepUntil(() =>
        {
            _player = UnityEngine.Object.FindObjectOfType<Player>();
            return _player != null && _player != _last;
        }, 3000);
        EngineHost.StepSeconds(0.5f);
        return _player;
    }

    /// <summary>
    /// One line a grid row, one cell a room: type and its doors (L, T, R, D or '.').
    /// </summary>
    public static string Describe(LevelDataGenerator _generator, Player _player)
    {
        var _text = new StringBuilder();
        var _module = ModuleManager.instance.GetModule<Module_Dungeon>();
        _text.AppendFormat("seed {0}, floor {1}\n", _module.Seed, _module.Floor);
        RoomData _start = null;
        for (int y = 0; y < _generator.rooms.GetLength(0); y++)
        {
            for (int x = 0; x < _generator.rooms.GetLength(1); x++)
            {
                RoomData _room = _generator.rooms[y, x];
                if (_room.roomType == RoomType.Start)
                {
                    _start = _room;
                }
                string _doors = "";
                for (int k = 0; k < 4; k++)
                {
                    _doors += _room.doors[k] ? "LTRD"[k] : '.';
                }
                _text.AppendFormat("{0,-9}", _room.roomType == RoomType.Empty ? "-" : _room.roomType.ToString().Substring(0, 4) + _doors);
            }
            _text.Append('\n');
        }

        Vector3 _position = _player.transform.position;
        // The start room sits at the world origin, grid y grows toward -z.
        int _cellX = _start.location.x + Mathf.RoundToInt(_position.x / DungeonScenes.RoomSize);
        int _cellY = _start.location.y - Mathf.RoundToInt(_position.z / DungeonScenes.RoomSize);
        _text.AppendFormat("start cell ({0}, {1}); player at ({2:0.0}, {3:0.0}, {4:0.0}) in cell ({5}, {6}): {7}\n",
            _start.location.x, _start.location.y, _position.x, _position.y, _position.z, _cellX, _cellY,
            _generator.rooms[_cellY, _cellX].roomType);
        return _text.ToString();
    }
}
