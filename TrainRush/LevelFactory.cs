/*
 * Builds a TrainGameEnvironment for a game mode and level name id and adds horizontal rails
 * numbered from 1. Initialize must run first, as Create hands on the stored ContentLibrary.
 */
using AppManager.Helpers;
using AppManager.Environment;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using AppManager;

namespace TrainRush
{
    internal static partial class LevelFactory
    {
        private static ContentLibrary content;

        public static void Initialize(ContentLibrary content)
        {
            LevelFactory.content = content;
        }

        /// <summary>
        /// An amntRails of 0 gives no rails.
        /// </summary>
        public static TrainGameEnvironment Create(int amntRails = 3, int levelNameId = 0, GameMode gameMode = GameMode.NORMAL)
        {
            TrainGameEnvironment result = new TrainGameEnvironment(content, gameMode, levelNameId);

            for (int i = 0; i < amntRails; i++)
            {
                // Spaces the rails 70 px apart, centred on y = 305 less 35. With three rails: 200,
                // 270 and 340.
                result.AddHorizontalRail(305 + 70 * i - amntRails * 35, i + 1);
            }

            return result;
        }
    }
}
