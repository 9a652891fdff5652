using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AppManager.Helpers
{
    /// <summary>
    /// The game's assets, through its ContentManager, which loads each asset once.
    /// </summary>
    public class ContentLibrary
    {
        private ContentManager content;

        public Texture2D Particle { get { return Load<Texture2D>("Sprites/Particle"); } }

        public ContentLibrary(ContentManager content)
        {
            this.content = content;
        }

        public T Load<T>(string asset)
        {
            return content.Load<T>(asset);
        }
    }
}
