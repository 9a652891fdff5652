/*
 * Shared base for the game's menu screens: it sets the grass background and a 60-pixel offset on
 * both axes, builds a styled FavMenuItem that subclasses hand to FastLayout, and closes the screen
 * on Escape.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AppManager;

namespace TrainRush
{
    abstract class FavMenuScreen : MenuScreen
    {
        public const int Offset = 60;
		public MenuItem FavMenuItem { get; private set; }

        public FavMenuScreen(ScreenManager sM, bool visible = true, bool transparant = false)
            : base(sM, visible, transparant)
        {
            this.backgroundSprite = content.Load<Texture2D>("Sprites/Grass");
            this.HorizontalAndVerticalArrowKeys = false;
            this.MenuOffset = new Vector2(Offset);

            this.FavMenuItem = new MenuItem("Default");
            FavMenuItem.Font = content.Load<SpriteFont>("Fonts/MenuFont");
            FavMenuItem.Colour = Color.Black;
            FavMenuItem.SelectedColour = Color.Yellow;
            // Keeps the height and widens the item by half, so a width of 200 becomes 300.
            FavMenuItem.Size = new Vector2(FavMenuItem.Size.X * 1.5f, FavMenuItem.Size.Y);
        }

        public override void OnEscapePress()
        {
            Remove();
        }
    }
}
