using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AppManager.Helpers;

namespace AppManager
{
    /// <summary>
    /// One screen of the stack. It is updated while IsActive and drawn while Visible, as long as no
    /// opaque screen lies above it.
    /// </summary>
    public class Screen
    {
        protected ScreenManager screenManager;
        protected ContentLibrary content;

        public bool Visible { get; set; }
        public bool Transparent { get; private set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// True while this screen is the top one and no message is up.
        /// </summary>
        protected bool HasInput { get { return screenManager.HasInput(this); } }

        public Screen(ScreenManager screenManager, bool visible, bool transparent)
        {
            this.screenManager = screenManager;
            this.content = screenManager.Content;
            Visible = visible;
            Transparent = transparent;
            IsActive = true;
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
        }

        public virtual void OnEscapePress()
        {
        }

        public virtual void OnApplyGraphics()
        {
        }

        public void Remove()
        {
            screenManager.RemoveScreen(this);
        }
    }

    /// <summary>
    /// A transparent screen that stays above the other screens.
    /// </summary>
    public class Overlay : Screen
    {
        public Overlay(ScreenManager screenManager, bool visible)
            : base(screenManager, visible, true)
        {
        }
    }
}
