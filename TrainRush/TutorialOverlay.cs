/*
 * Draws the game rules on a gray veil over a paused game; GameScreen freezes the environment
 * before adding it. Pressing Enter removes the overlay, resumes the environment and clears
 * ShowTutorial, so later sessions built while that setting stays off skip it.
 */
using System.Linq;
using AppManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AppManager.Helpers;

namespace TrainRush
{
	class TutorialOverlay: Overlay
	{
		TrainGameEnvironment env;

		public TutorialOverlay(ScreenManager sM, TrainGameEnvironment env):
			base(sM, true)
		{

			this.env = env;
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			if (InputManager.IsKeyHit(Keys.Enter))
			{
				Remove();
				// Removing the overlay alone would leave the game frozen, so the environment is
				// unpaused explicitly.
				env.TogglePause(false);
				Settings.Get.ShowTutorial = false;
			}
		}

		public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
		{
			Texture2D pixel = content.Load<Texture2D>("Pixel");
			// A single texture is stretched over the whole screen resolution and tinted with a
			// semi-transparent gray, so the game still shows dimly behind the text.
			spriteBatch.Draw(pixel, new Rectangle(0, 0, (int)screenManager.ScreenResolution.X, (int)screenManager.ScreenResolution.Y), new Color(120, 120, 120, 120));

			SpriteFont font = content.Load<SpriteFont>("Fonts/ParagraphFont");
			// Text rows are 30 pixels apart within a group, with larger gaps between groups, all
			// at a fixed x of 50, or 70 for indented lines.
			spriteBatch.DrawString(font, "Drag trains to the right tracks by using your mouse.", new Vector2(50, 60), Color.Black);
			spriteBatch.DrawString(font, "Make sure trains leave the screen via the right track ", new Vector2(50, 110), Color.Black);
			spriteBatch.DrawString(font, "to earn points. When a train leaves the screen on a", new Vector2(50, 140), Color.Black);
			spriteBatch.DrawString(font, "wrong track, you will lose points.", new Vector2(50, 170), Color.Black);

			spriteBatch.DrawString(font, "You can stop trains by clicking on them. Clicking or", new Vector2(50, 220), Color.Black);
			spriteBatch.DrawString(font, "drawing a track from them will get them going again.", new Vector2(50, 250), Color.Black);

			spriteBatch.DrawString(font, "You will lose if two trains hit each other.", new Vector2(50, 280), Color.Black);

			spriteBatch.DrawString(font, "Goal:", new Vector2(50, 330), Color.Black);
			spriteBatch.DrawString(font, "Normal: deliver as many trains within 3 minutes.", new Vector2(70, 360), Color.Black);
			spriteBatch.DrawString(font, "Survival: try to deliver as many trains without explosions.", new Vector2(70, 390), Color.Black);

			spriteBatch.DrawString(font, "Press [enter] to dismiss this overlay", new Vector2(50, 480), Color.Black);
		}
	}
}
