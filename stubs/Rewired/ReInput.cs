// Stand-in for Rewired (ReInput, Player): every player reads UnityEngine.Input's host-set state by action name.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();

        public sealed class PlayerHelper
        {
            readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

            /// <summary>The same Player object for an id every time.</summary>
            public Player GetPlayer(int playerId)
            {
                if (!byId.TryGetValue(playerId, out Player p)) byId[playerId] = p = new Player();
                return p;
            }
        }
    }

    /// <summary>A Rewired player; actions map one to one onto Input's axis and button names.</summary>
    public class Player
    {
        internal Player() { }

        public float GetAxis(string actionName) => Input.GetAxis(actionName);
        public bool GetButton(string actionName) => Input.GetButton(actionName);
        public bool GetButtonDown(string actionName) => Input.GetButtonDown(actionName);
    }
}
