/*
 * Draws a rail between any two nodes at any angle and removes itself from the environment, by its
 * key, once every reservation taken on it has been redeemed.
 */
using System;
using AppManager.Environment;
using Microsoft.Xna.Framework.Graphics;
using AppManager;
using Microsoft.Xna.Framework;
using AppManager.Helpers;
using Microsoft.Xna.Framework.Input;

namespace TrainRush
{
    class TemporaryRail : Rail
    {
        public static int Counter = 0;

        public int RailBlockOffset { get { return railBlockOffset; } set { railBlockOffset = value; } }

        /// <summary>
        /// Each AddReservation is matched by one RedeemReservation; the count reaching zero or
        /// below removes the rail, so redeeming without any reservation also removes it.
        /// </summary>
        private int reservations = 0;
        private string key;

        public TemporaryRail(TrainGameEnvironment environment, string key, INode start, INode end) : base(environment, start, end)
        {
            this.key = key;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Nothing is drawn when the end is not to the right of the start.
            if (StartPosition.X >= EndPosition.X) return;

            Vector2 drawBegin = StartPosition - new Vector2(0, textureRailBlock.Height / 2);
            Vector2 diff = EndPosition - StartPosition;

            int amount = (int) diff.Length();
            float rot = (float) Math.Atan2(diff.Y, diff.X);

            // Shifts the drawing sideways by the sine of the angle times 10 pixels; e.g. a 45
            // degree rail gets offset 7, and the two rails are shifted in opposite directions.
            int offset = (int) (Math.Sin(rot) * 10);
            
            diff.Normalize();

            for (int i = offset + railBlockOffset; i < amount; i += railBlockSpace)
            {
                spriteBatch.Draw(textureRailBlock, drawBegin + new Vector2(offset, 0) + i * diff, null, Color.White, rot, Vector2.Zero, 1, SpriteEffects.None, 0f);
            }

            spriteBatch.Draw(texture, new Vector2(drawBegin.X + offset, drawBegin.Y + 3), null, Color.White, rot, Vector2.Zero, new Vector2(amount, 1f), SpriteEffects.None, 0f);
            spriteBatch.Draw(texture, new Vector2(drawBegin.X - offset, drawBegin.Y + 22), null, Color.White, rot, Vector2.Zero, new Vector2(amount, 1f), SpriteEffects.None, 0f);
        }

        public void AddReservation()
        {
            ++reservations;
        }

        public void RedeemReservation()
        {
            --reservations;
            if (reservations <= 0) base.environment.RemoveWorldObject(key);
        }
    }
}
