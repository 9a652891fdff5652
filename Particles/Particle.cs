/*
 * A particle moves from its start position under constant acceleration, and fades, resizes and
 * shifts colour as it ages. Update subtracts the elapsed milliseconds from RemainingLifeTime,
 * moves position and then velocity, and recomputes age as the fraction of lifeSpan used up. Age
 * rises from 0 at creation toward 1 at expiry. The color, opacity and scale properties derive
 * their values from that age, and Draw combines them in one SpriteBatch call centred on the
 * texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Particles
{
    public class Particle
    {
        /// <summary>
        /// Motion is stepped in milliseconds, so velocity is in position units per millisecond and
        /// acceleration in units per millisecond squared.
        /// </summary>
        protected Vector2 position;
        protected Vector2 velocity;
        protected Vector2 acceleration;

        protected float initialScale;
        protected float finalScale;
        protected float initialOpacity;

        protected Color[] colors;

        protected Texture2D texture;

        /// <summary>
        /// lifeSpan is in milliseconds; age is the fraction of it used, 0 at creation.
        /// </summary>
        protected double lifeSpan;
        protected double age;

        public double RemainingLifeTime{get;protected set;}

        protected Color color
        {
            get
            {
                // With no colours the particle draws transparent, so it is invisible; with one
                // colour the tint is constant.
                if( colors == null || colors.Length == 0 )
                    return Color.Transparent;
                if( colors.Length == 1 )
                    return colors[0];

                // With three colours and age 0.5, index is 1 and colours 1 and 2 are blended; at age 1
                // the last pair is used, blended fully to the last colour.
                int index = System.Math.Min((int)(age * (colors.Length - 1)), colors.Length - 2);
                // For three colours at age 0.25, age times 2 is 0.5, so index is 0 and blend is
                // 0.5, halfway from colour 0 to colour 1.
                double blend = age * (colors.Length - 1) - index;

                return Color.Lerp(colors[index], colors[index + 1], (float)blend);
            }
        }

        /// <summary>
        /// Opacity falls linearly with age, so an initialOpacity of 0.1 becomes 0.05 at age 0.5.
        /// </summary>
        protected float opacity { get { return (float)(1.0 - age) * initialOpacity; } }

        protected float scale { get { return MathHelper.Lerp(initialScale, finalScale, (float)age); } }

        /// <summary>
        /// Half the texture size puts the texture's centre on position, so scaling happens about
        /// the centre.
        /// </summary>
        protected Vector2 origin
        {
            get
            {
                if( texture != null )
                    return new Vector2(texture.Width*0.5f, texture.Height*0.5f);
                return Vector2.Zero;
            }
        }

        public Particle(
            Vector2 position,
            Vector2 velocity,
            Vector2 acceleration,

            Texture2D texture,

            double lifeSpan,

            Color[] colors,
            float initialOpacity = 0.1f,
            float initialScale = 1.0f,
            float finalScale = 1.0f
            )
        {
            this.position = position;
            this.velocity = velocity;
            this.acceleration = acceleration;

            this.texture = texture;

            this.lifeSpan = lifeSpan;
            this.RemainingLifeTime = lifeSpan;
            this.age = 0;

            this.colors = colors;
            this.initialOpacity = initialOpacity;
            this.initialScale = initialScale;
            this.finalScale = finalScale;
        }

        public void Update( GameTime gameTime )
        {
            RemainingLifeTime -= gameTime.ElapsedGameTime.TotalMilliseconds;

            // Position uses the velocity from before this step's acceleration is added, so
            // swapping these two lines would change the path.
            position += velocity * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            velocity += acceleration * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // With lifeSpan 1000 and 250 remaining, age is 1 - 0.25 = 0.75.
            age = 1.0 - RemainingLifeTime/lifeSpan;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if( texture != null )
                spriteBatch.Draw(texture, position, null, color*opacity, 0, origin, scale, SpriteEffects.None, 0);
        }
    }
}
