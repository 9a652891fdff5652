/*
 * Draws a translucent copy of a train part, at 60% opacity, using the part's current position,
 * rotation and facing and a ghost sprite chosen by part type. The copy removes itself as soon as
 * the part is no longer hovered. Each instance takes a unique ID from a static counter. Update
 * passes that ID to RemoveWorldObject, so the object has to be added to the environment under the
 * same ID.
 */
using AppManager.Environment;
using AppManager.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TrainRush
{
    class GhostTrainPart : DrawableWorldObject<TrainGameEnvironment>
    {
        private static int counter = 0;

        public override int DrawPriority
        {
            get
            {
                return (int)TrainGameEnvironment.DrawPriorities.GHOST;
            }
        }
        public TrainPart TrainPart { get; private set; }
        public string ID { get; private set; }

        public GhostTrainPart(TrainGameEnvironment env, TrainPart trainPart)
            : base(env, env.Content.Load<Texture2D>(Type2Name(trainPart.PartType)))
        {
            ID = "ghost" + counter++;
            TrainPart = trainPart;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!TrainPart.IsHoveredOn)
                environment.RemoveWorldObject(ID);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Using half the size as origin places and rotates the sprite about its centre. Parts
            // moving right to left are mirrored.
            spriteBatch.Draw(
                texture, TrainPart.Position, null, Color.White * 0.6f,
                TrainPart.Rotation, Size * 0.5f, 1, (TrainPart.LeftToRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally), 0);
        }

        public static string Type2Name(TrainPart.TrainPartType partType)
        {
            // A part type that has no case keeps the empty name, which gives the path
            // Sprites/Ghost.
            string partTypeName = "";
            switch (partType)
            {
                case TrainPart.TrainPartType.LOCO:
                    partTypeName = "Loco";
                    break;
                case TrainPart.TrainPartType.COALWAGON:
                    partTypeName = "CoalWagon";
                    break;
                case TrainPart.TrainPartType.SHORTWAGON:
                    partTypeName = "Wagon2";
                    break;
                case TrainPart.TrainPartType.LONGWAGON:
                    partTypeName = "Wagon1";
                    break;
            }
            return "Sprites/" + partTypeName + "Ghost";
        }
    }
}
