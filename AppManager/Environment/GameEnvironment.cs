using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AppManager.Environment
{
    /// <summary>
    /// World objects by key, updated in the order they were added. Objects may add and remove
    /// objects while they are updated: one added is updated from the next frame on, one removed is
    /// not updated again.
    /// </summary>
    public abstract class GameEnvironment<T> where T : GameEnvironment<T>
    {
        private Dictionary<string, WorldObject<T>> worldObjects = new Dictionary<string, WorldObject<T>>();
        private List<WorldObject<T>> updateOrder = new List<WorldObject<T>>();
        protected List<DrawableWorldObject<T>> drawableWorldObjects = new List<DrawableWorldObject<T>>();

        /// <summary>
        /// An object already under that key is replaced.
        /// </summary>
        public void AddWorldObject(string key, WorldObject<T> worldObject)
        {
            RemoveWorldObject(key);
            worldObjects.Add(key, worldObject);
            updateOrder.Add(worldObject);
            if (worldObject is DrawableWorldObject<T>)
                drawableWorldObjects.Add((DrawableWorldObject<T>)worldObject);
        }

        public U GetWorldObject<U>(string key) where U : WorldObject<T>
        {
            return (U)worldObjects[key];
        }

        /// <summary>
        /// Does nothing for a key that is not there.
        /// </summary>
        public void RemoveWorldObject(string key)
        {
            WorldObject<T> worldObject;
            if (!worldObjects.TryGetValue(key, out worldObject))
                return;
            worldObjects.Remove(key);
            updateOrder.Remove(worldObject);
            if (worldObject is DrawableWorldObject<T>)
                drawableWorldObjects.Remove((DrawableWorldObject<T>)worldObject);
        }

        public virtual void Update(GameTime gameTime)
        {
            foreach (WorldObject<T> worldObject in updateOrder.ToList())
            {
                if (updateOrder.Contains(worldObject))
                    worldObject.Update(gameTime);
            }
        }

        /// <summary>
        /// Draws the drawable objects by DrawPriority, lowest first.
        /// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (DrawableWorldObject<T> worldObject in drawableWorldObjects.OrderBy(o => o.DrawPriority).ToList())
                worldObject.Draw(gameTime, spriteBatch);
        }
    }
}
