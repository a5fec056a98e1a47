/*
 * Event data carrying the PlayerIndex behind an event, set once in the constructor and exposed as
 * read-only.
 */
using Microsoft.Xna.Framework;
using System;

namespace GameStateManagement
{
	class PlayerIndexEventArgs : EventArgs
	{
		PlayerIndex playerIndex;

		public PlayerIndexEventArgs(PlayerIndex playerIndex)
		{
			this.playerIndex = playerIndex;
		}

		public PlayerIndex PlayerIndex
		{
			get { return playerIndex; }
		}
	}
}
