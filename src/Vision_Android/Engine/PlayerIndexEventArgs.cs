/*
 * Carries the player whose input raised an event, such as selecting a menu item.
 */
using System;
using Microsoft.Xna.Framework;

namespace Vision_Android
{
    class PlayerIndexEventArgs : EventArgs
    {
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; private set; }
    }
}
