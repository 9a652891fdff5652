using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AppManager.Helpers;

namespace AppManager
{
    /// <summary>
    /// Base of the game: owns the graphics device manager, the content, the frame's SpriteBatch and
    /// the screens. Each frame the keyboard and mouse go to InputManager before the screens update.
    /// </summary>
    public class AppManagerGame : Game
    {
        protected GraphicsDeviceManager graphics;
        protected SpriteBatch spriteBatch;

        public ScreenManager ScreenManager { get; private set; }

        public AppManagerGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            GraphicsHelper.Initialize(spriteBatch);
            ScreenManager = new ScreenManager(this, graphics, new ContentLibrary(Content));

            // Calls LoadContent, which relies on everything above.
            base.Initialize();
        }

        protected override void Update(GameTime gameTime)
        {
            InputManager.Update(Keyboard.GetState(), Mouse.GetState());
            ScreenManager.Update(gameTime);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            ScreenManager.Draw(spriteBatch, gameTime);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
