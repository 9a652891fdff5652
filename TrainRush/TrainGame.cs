/*
 * Starts the game: LoadContent creates the high-score manager instance, loads settings, sets a
 * 960x540 windowed mode with a visible mouse before the saved graphics settings are applied, then
 * opens the title screen. Draw clears to black before the screens are drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TrainRush.Highscores;
using AppManager;
using AppManager.Helpers;

namespace TrainRush
{
	class TrainGame: AppManagerGame
	{

		public TrainGame():
			base() {

		}

		protected override void LoadContent()
		{
			_ = HighscoreManager.Instance;
			Settings.Get.Load();
			ScreenManager.ScreenResolution = new Vector2(960, 540);
			ScreenManager.FullScreen = false;
      ScreenManager.MouseVisible = true;
			Settings.Get.ApplyGraphicChanges(ScreenManager);
			ScreenManager.AddScreen(new TitleScreen(ScreenManager));
		}

		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.Black);

			base.Draw(gameTime);
		}
	}
}
