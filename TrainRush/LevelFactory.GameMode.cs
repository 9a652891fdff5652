/*
 * Names the two game modes, NORMAL and SURVIVAL, by which rounds and highscore tables are told
 * apart.
 */
using Microsoft.Xna.Framework;

namespace TrainRush
{
  internal static partial class LevelFactory
	{
		public enum GameMode {
			NORMAL,
			SURVIVAL
		}
  }
}
