/*
 * Draws a straight horizontal track and keeps the train parts on it in a list sorted by rail
 * position, so a locomotive can ask for the nearest part ahead on either side.
 */
using System;
using System.Collections.Generic;
using AppManager.Environment;
using Microsoft.Xna.Framework.Graphics;
using AppManager;
using Microsoft.Xna.Framework;
using AppManager.Helpers;
using Microsoft.Xna.Framework.Input;

namespace TrainRush
{
    class PermanentRail : Rail
    {
        /// <summary>
        /// Ordered by RailPosition only as parts are inserted; nothing here re-sorts it when parts
        /// move.
        /// </summary>
        private LinkedList<TrainPart> parts = new LinkedList<TrainPart>();

        public PermanentRail(TrainGameEnvironment environment, INode start, INode end) : base(environment, start, end)
        {
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Only a rail running left to right on one horizontal line can be drawn; any other
            // layout throws on the first draw.
            if (StartPosition.X >= EndPosition.X || StartPosition.Y != EndPosition.Y) throw new Exception("Invalid start or end position");

            Vector2 drawBegin = StartPosition - new Vector2(0, textureRailBlock.Height / 2);
            // Sleepers start a random offset in from the start and repeat every railBlockSpace
            // pixels; e.g. start 100 with offset 8 places them at 108, 144, 180 and on.
            for (int i = (int) StartPosition.X + railBlockOffset; i < (int) EndPosition.X; i += railBlockSpace)
            {
                spriteBatch.Draw(textureRailBlock, new Vector2(i, drawBegin.Y), null, Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 1f);
            }

            spriteBatch.Draw(texture, new Vector2(drawBegin.X, drawBegin.Y + 3), null, Color.White, 0f, Vector2.Zero, new Vector2(EndPosition.X - StartPosition.X, 1f), SpriteEffects.None, 0.99f);
            spriteBatch.Draw(texture, new Vector2(drawBegin.X, drawBegin.Y + 22), null, Color.White, 0f, Vector2.Zero, new Vector2(EndPosition.X - StartPosition.X, 1f), SpriteEffects.None, 0.99f);
        }

        public void AddPart(TrainPart part)
        {
            LinkedListNode<TrainPart> current = parts.First;

            // Stops at the first part at or beyond the new one, so a part with an equal position
            // goes in before the existing ones.
            while(current != null && current.Value.RailPosition < part.RailPosition)
            {
                current = current.Next;
            }

            if (current == null) parts.AddLast(part);
            else parts.AddBefore(current, part);
        }

        public void RemovePart(TrainPart part)
        {
            parts.Remove(part);
        }

        public TrainPart FirstObstacleRight(float railPosition)
        {
            LinkedListNode<TrainPart> current = parts.First;

            // Returns the first part strictly beyond the position, or null when there is none.
            while (current != null && current.Value.RailPosition <= railPosition)
            {
                current = current.Next;
            }

            if (current != null) return current.Value;
            return null;
        }

        public TrainPart FirstObstacleLeft(float railPosition)
        {
            LinkedListNode<TrainPart> current = parts.Last;

            // Mirror of the right search: walks from the end and returns the last part strictly
            // before the position, or null.
            while (current != null && current.Value.RailPosition >= railPosition)
            {
                current = current.Previous;
            }

            if (current != null) return current.Value;
            return null;
        }
    }
}
