using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TrainRush.Particles;
using AppManager.Environment;



namespace TrainRush
{
	class Wagon: TrainPart
	{

		TrainPart attachedTo; // The train attached to, the wagon is pulled with the same switches though.

		public override float Speed
		{
			get { return attachedTo.Speed; }
		}
		public override bool LeftToRight
		{
			get { return attachedTo.LeftToRight; }
		}
		public override Locomotive Loco
		{
			get { return attachedTo.Loco; }
		}
		public override bool IsHoveredOn
		{
			get {
				return attachedTo.IsHoveredOn;
			}
			set {
				// Only true is passed on, so a wagon can light up its whole train but never clear
				// a hover set by another part.
				if (value)
					attachedTo.IsHoveredOn = value;
				// Setting attached to unhover will remove all hovering, thus not supported.
			}
		}

		public Wagon(TrainGameEnvironment environment, Texture2D texture, TrainFactory destination, TrainPart attachedTo, float initialPosition, TrainPartType partType)
			: base(environment, texture, destination, initialPosition)
		{
			this.attachedTo = attachedTo;
			// Wagons start on the same rail as the part they are attached to.
			Rail = this.attachedTo.Rail;
			// The wagon follows the same switches as the part it is attached to, so it traces the
			// same path.
			this.attachedTo.OnSwitchAdded += (sender, e) => this.SwitchRail(e.Rail);
			this.PartType = partType;
		}
	}
}
