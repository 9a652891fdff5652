using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AppManager.Environment
{
    /// <summary>
    /// Anything that lives in a GameEnvironment and is updated with it.
    /// </summary>
    public abstract class WorldObject<T> where T : GameEnvironment<T>
    {
        protected T environment;

        public WorldObject(T environment)
        {
            this.environment = environment;
        }

        public virtual void Update(GameTime gameTime)
        {
        }
    }

    /// <summary>
    /// A world object with a place and an optional texture, drawn centred on its position.
    /// </summary>
    public abstract class DrawableWorldObject<T> : WorldObject<T> where T : GameEnvironment<T>
    {
        protected Texture2D texture;

        private Vector2 storedPosition;
        protected virtual Vector2 position { get { return storedPosition; } set { storedPosition = value; } }

        public Vector2 Position { get { return position; } }

        /// <summary>
        /// The texture's size, zero without one.
        /// </summary>
        public Vector2 Size
        {
            get { return texture == null ? Vector2.Zero : new Vector2(texture.Width, texture.Height); }
        }

        /// <summary>
        /// The rectangle of Size centred on Position.
        /// </summary>
        public Rectangle Collider
        {
            get
            {
                Vector2 corner = Position - Size * 0.5f;
                return new Rectangle((int)corner.X, (int)corner.Y, (int)Size.X, (int)Size.Y);
            }
        }

        public virtual Rectangle ClickArea { get { return Collider; } }

        public abstract int DrawPriority { get; }

        public DrawableWorldObject(T environment, Texture2D texture)
            : base(environment)
        {
            this.texture = texture;
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (texture != null)
                spriteBatch.Draw(texture, Position, null, Color.White, 0, Size * 0.5f, 1, SpriteEffects.None, 0);
        }
    }
}
