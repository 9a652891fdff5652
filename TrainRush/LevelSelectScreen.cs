/*
 * Level picker with a game-mode list and four difficulty buttons in the first column and Back in
 * the second. Each difficulty starts a GameScreen built by LevelFactory from a rail count and
 * level id, in the selected mode.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AppManager;
using AppManager.Helpers;

namespace TrainRush
{
    class LevelSelectScreen : FavMenuScreen
    {
        private MenuItemList gameMode;

        public LevelSelectScreen(ScreenManager sM)
            : base(sM, true, false)
        {
            this.NrOfColumns = 2;
            MenuOffset = new Vector2(Offset);
            // Leaves an Offset margin on every side; at 800×600 the menu is 680×480.
            MenuSize = screenManager.ScreenResolution - new Vector2(Offset) * 2;

            this.addLevels();

            MenuItem back = new MenuItem("Back");
            AddMenuItem(back, 1);
            back.OnClick += (o, e) => { Remove(); };

            FastLayout(FavMenuItem);

            back.Size = new Vector2(back.Size.X / 2, back.Size.Y);
            // Back is halved in width and placed 10 pixels in from the bottom-right corner; at
            // 800×600, a 100×40 button lands at (690, 550).
            back.Position = sM.ScreenResolution - back.Size - new Vector2(10);
        }

        private void addLevels()
        {
            gameMode = new MenuItemList("Game Mode", new List<string>{ "Normal", "Survival" });
            AddMenuItem(gameMode, 0);

            // From Easy to Impossible, the difficulties pass rail counts 3, 4, 5 and 6 with level
            // ids 0 to 3.
            MenuItem easy = new MenuItem("Easy");
			this.AddMenuItem(easy, 0);
			easy.Position.Y += 20;
            easy.OnClick += (o, e) => { this.startLevel(3, 0); };

            MenuItem medium = new MenuItem("Medium");
            this.AddMenuItem(medium, 0);
            medium.OnClick += (o, e) => { this.startLevel(4, 1); };

            MenuItem hard = new MenuItem("Hard");
            this.AddMenuItem(hard, 0);
            hard.OnClick += (o, e) => { this.startLevel(5, 2); };

            MenuItem impossible = new MenuItem("Impossible");
            this.AddMenuItem(impossible, 0);
            impossible.OnClick += (o, e) => { this.startLevel(6, 3); };
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (InputManager.IsKeyHit(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                Remove();
            }
        }

        private void startLevel(int amntRails, int levelId)
        {
            LevelFactory.GameMode mode;

            // Index 1 of the mode list is Survival; any other index falls back to Normal.
            if (this.gameMode.SelectedIndex == 1)
            {
                mode = LevelFactory.GameMode.SURVIVAL;
            }
            else
            {
                mode = LevelFactory.GameMode.NORMAL;
            }

            StartLevel(this.screenManager, amntRails, mode, levelId);
        }

        public static void StartLevel(ScreenManager sM, int amntRails, LevelFactory.GameMode mode, int levelId)
        {
            // The new GameScreen is pushed on top without removing this screen.
            sM.AddScreen(new GameScreen(sM, LevelFactory.Create(amntRails, levelId, mode)));
        }
    }
}
