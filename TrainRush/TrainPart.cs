/*
 * Base class for locomotives and wagons that move along rails. Each Update advances railPosition
 * by speed times elapsed milliseconds, and near each queued Switch it follows a Bezier curve onto
 * or off a temporary rail. A part sinks into the factory at the end of a permanent rail, registers
 * with the environment once it is on screen, and checks rotated-rectangle collisions that end the
 * game. SwitchRail fills the switch queue and raises OnSwitchAdded so that subscribers can queue
 * the same switches. Position and Rotation come from the curve while one is active, otherwise from
 * the rail.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AppManager.Helpers;

using System;
using System.Collections.Generic;
using System.Linq;
using AppManager.Environment;

namespace TrainRush
{
	abstract class TrainPart: DrawableWorldObject<TrainGameEnvironment>
	{

		/// <summary>
		/// Shared across all parts, so the IDs trainpart0, trainpart1 and so on stay unique for the
		/// whole run.
		/// </summary>
		static int counter = 0;
		public static int BaseScore = 10;
		/// <summary>
		/// Distance along Rail, or along the curve while curve is set.
		/// </summary>
		protected float railPosition; // position on rail.
		protected bool isSunk;
		/// <summary>
		/// Set once, after which the part is in the environment's collision set and on its rail's
		/// part list.
		/// </summary>
		private bool isRegistered; // indicates whether train is registered in environment and collides with other stuff.

		public enum TrainPartType { LOCO, COALWAGON, SHORTWAGON, LONGWAGON }

		public EventHandler<SwitchEventArgs> OnSwitchAdded;
		public abstract float Speed { get; }
		public abstract bool LeftToRight { get; } // driving direction
		public abstract Locomotive Loco { get; } // attached locomotive
		public abstract bool IsHoveredOn { get; set; } // if true, mouse hovers over this part or attached wagons

		protected BezierCurve curve = null;
		protected Switch curveSwitch = null;

		/**
		 * PROPERTIES
		 **/
		public TrainPartType PartType { get; protected set; }

		public override int DrawPriority
		{
			get { return (int)TrainGameEnvironment.DrawPriorities.TRAIN; }
		}

		public string ID
		{
			get;
			private set;
		}

		public TrainFactory Destination
		{
			get;
			protected set;
		}

		public Rail Rail {
			get;
			protected set;
		}
		public float RailPosition {
			get {
				return railPosition;
			}
		}
		public float Length
		{
			get {
				return texture.Width;
			}
		}

		/// <summary>
		/// Assignments are ignored, since position is always derived from railPosition and the
		/// curve or rail.
		/// </summary>
		protected override Vector2 position
		{
			get {
				if(curve != null)
				return curve.PositionOnCurve(railPosition);

				return Rail.PositionOnRail(railPosition);
			}

			set {
				// things are calculated, not directly changed by assignment.
			}
		}
		public float Rotation
		{
			get {
				if(curve != null)
				return curve.RotationOnCurve(railPosition);

				return Rail.Rotation;
			}
		}

		/// <summary>
		/// The collider grown by 5 pixels on every side, so a 40x20 collider gives a 50x30 click
		/// area.
		/// </summary>
		public override Rectangle ClickArea
		{
			get {
				return new Rectangle(Collider.X - 5, Collider.Y - 5, Collider.Width + 10, Collider.Height + 10);
			}
		}

		/// <summary>
		/// The collider shrunk by 3 pixels on each side horizontally and 6 vertically, so a 40x20
		/// collider becomes 34x8 before rotation, and sprites must overlap noticeably before they
		/// count as crashing.
		/// </summary>
		public RotatedRectangle RotatedCollider
		{
			get {
				Rectangle rect = new Rectangle(Collider.X + 3, Collider.Y + 6, Collider.Width - 6, Collider.Height - 12);
				return new RotatedRectangle(rect, Rotation);
			}
		}

		/// <summary>
		/// FIFO of pending switches; SwitchRail adds two per temporary rail, one onto it and one
		/// off it.
		/// </summary>
		protected LinkedList<Switch> switches = new LinkedList<Switch>();

		/// <summary>
		/// The rail the part ends up on after all queued switches, or the current Rail if none are
		/// queued.
		/// </summary>
		protected Rail LastRail
		{
			get {
				if (switches.Count == 0)
					return Rail;
				return switches.Last.Value.Out; // Last Node before destination
			}
		}
		protected float LastRailPosition
		{
			get {
				if (switches.Count == 0)
					return railPosition;
				return switches.Last.Value.OutRailPosition;
			}
		}
		/**
		 * CONSTRUCTOR
		 **/
		public TrainPart(TrainGameEnvironment environment, Texture2D texture, TrainFactory destination, float initialPosition)
			: base(environment, texture)
		{
			ID = "trainpart" + counter++;
			Destination = destination;
			railPosition = initialPosition;
		}

		public override void Update(GameTime gameTime)
		{
			#region hover

			IsHoveredOn = false;
			if (ClickArea.Contains((int)InputManager.MousePosition().X, (int)InputManager.MousePosition().Y))
			{
				IsHoveredOn = true;
			}
			#endregion
			// Example: a speed of 0.1 per millisecond over a 16 ms frame moves the part 1.6 units
			// forward, or back when it drives right to left.
			railPosition += (LeftToRight?Speed:-Speed) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			// On entering curve range, railPosition is reset to the distance already driven into
			// the curve: with radius 20 and 15 left to the switch it becomes 5, or curve length
			// minus 5 when driving right to left.
			if (distanceToSwitch() <= BezierCurve.TrainCurveRadius && curve == null)
			{
				curve = BezierCurve.FromSwitch(switches.First.Value, BezierCurve.TrainCurveRadius, !LeftToRight);
				curveSwitch = switches.First.Value; // remember
				railPosition = BezierCurve.TrainCurveRadius - (float)distanceToSwitch();
				if (!LeftToRight)
				{
					railPosition = (float)curve.Length - railPosition;
				}

				// When entering a temporary rail, the part leaves the permanent rail and dequeues
				// the switch now; leaving a temporary rail is handled when the curve ends below.
				if (switches.First.Value.Out is TemporaryRail)
				{
          ((PermanentRail)this.Rail).RemovePart(this);
					Rail = switches.First.Value.Out; 
					switches.RemoveFirst();
				}
			}
			// Update along curve, if part is in switch state
			if (curve != null) {
				if ((railPosition >= curve.Length && LeftToRight) ||
						 (railPosition <= 0 && !LeftToRight))
				{
				
					// After the curve, the part continues one curve radius past the switch's out
					// position on the out rail, in its driving direction.
					railPosition = curveSwitch.OutRailPosition + BezierCurve.TrainCurveRadius * (LeftToRight ? 1 : -1); // on car arrival at switch
					// Only the exit from a temporary rail lands here, because entering one already
					// replaced Rail and removed the switch; the reservation made in SwitchRail is
					// redeemed now.
					if (curveSwitch.In is TemporaryRail)
          {
            ((TemporaryRail)curveSwitch.In).RedeemReservation();
            Rail = curveSwitch.Out;
            ((PermanentRail)Rail).AddPart(this);
            switches.RemoveFirst();
          }

					curve = null;
					curveSwitch = null;
				}
			}
			// reachedEnd is false once sunk or off a permanent rail, so a part sinks into a
			// factory only once; isSunk also stops its collision checks.
			if (reachedEnd())
      {
				if (LeftToRight)
					((TrainFactory)Rail.End).Sink(this);
				else
					((TrainFactory)Rail.Start).Sink(this);
	
				isSunk = true;
        ((PermanentRail)this.Rail).RemovePart(this);
			}
			if (!isRegistered)
			{
				// Example: with a 60-pixel texture, a left-to-right part registers once
				// railPosition passes -30, and a right-to-left part once it drops below the rail
				// length plus 30.
				if ((LeftToRight && railPosition > -0.5f * texture.Width) ||
						(!LeftToRight && railPosition < Rail.Length + 0.5f*texture.Width)   // the train is fully on the rail
				){
					environment.RegisterTrainPart(ID, this); // register part for collision detection
          ((PermanentRail)Rail).AddPart(this);
					isRegistered = true;
				}
			}
			if (!isSunk && isRegistered)
			{
				// detect collisions with other trains			
				foreach(TrainPart part in environment.Parts)
				{
					if (part.Loco != Loco) // assume parts with the same loco cannot crash
					{
						// Only parts that share a rail, or that involve a temporary rail, can
						// meet.
						if(this.Rail is TemporaryRail || part.Rail is TemporaryRail || this.Rail == part.Rail)
						{
							Vector2 distance = Position - part.Position;
							// The squared-length test is a quick 200-unit distance cut before the
							// costlier rotated intersection test.
							if(distance.LengthSquared() < 40000 && part.RotatedCollider.Intersects(RotatedCollider))
							{
								Console.WriteLine(Position.ToString());
								environment.GoGameOver(this);
							}
						}
					}
				}
			}
		}


		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			if (texture != null)
			{
				// The Size*0.5 origin centers the sprite on Position, and right-to-left parts are
				// mirrored.
				spriteBatch.Draw(texture, Position, null, Color.White, Rotation, Size * 0.5f, 1, LeftToRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0);			}

			if(IsHoveredOn)
			{
				// The hover highlight is the matching ghost sprite drawn over the part at 20%
				// opacity.
				Texture2D ghost = environment.Content.Load<Texture2D>(GhostTrainPart.Type2Name(PartType));
				spriteBatch.Draw(ghost, Position, null, Color.White*0.2f, Rotation, Size*0.5f, 1, LeftToRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0);
			}
			if (environment.DebugEnabled)
			{
				GraphicsHelper.DrawLine(Rail.StartPosition, Rail.EndPosition, 2, Color.Yellow);

				// Highlight curve
				if (curve != null)
				{
					curve.DebugDraw();
				}
			}
		}

    public virtual void RemoveFromEnvironment()
    {
      environment.RemoveWorldObject(ID);
    }

		private double distanceToSwitch()
		{
			// MaxValue keeps the curve check in Update from firing while no switch is queued.
			if (switches.Count == 0) return double.MaxValue;
			if (LeftToRight) // positive speed
				return switches.First.Value.InRailPosition - railPosition;
			return railPosition - switches.First.Value.InRailPosition;
		}

		private bool reachedEnd()
		{
			if (isSunk || !(Rail is PermanentRail))
				return false;
			if (LeftToRight)
				return railPosition >= Rail.Length;
			return railPosition <= 0;
		}
		/// <summary>
		/// Queues entry and exit switches in driving order: left-to-right parts enter at the start
		/// node and leave after the rail's length, and right-to-left parts enter at the end node.
		/// The reservation added here is redeemed when the part leaves the temporary rail.
		/// </summary>
		public void SwitchRail(TemporaryRail tempRail)
		{
      RailNode s = (RailNode)tempRail.Start;
      RailNode e = (RailNode)tempRail.End;
			if (LeftToRight)
			{
				switches.AddLast(new Switch(s.Rail, tempRail, s.RailPosition, 0)); // Add switch to starting point of temp rail
				switches.AddLast(new Switch(tempRail, e.Rail, tempRail.Length, e.RailPosition)); // end switch after temp rail length
			}
      else
			{
        switches.AddLast(new Switch(e.Rail, tempRail, e.RailPosition, tempRail.Length));
				switches.AddLast(new Switch(tempRail, s.Rail, 0, s.RailPosition));
			}
			tempRail.AddReservation();
			if (OnSwitchAdded != null)
				OnSwitchAdded(this, new SwitchEventArgs(tempRail));

			if(Settings.Get.GoOnDrag)
				Loco.Toggle (true);
		}
		
		/// <summary>
		/// The explosion is registered under the part's ID plus "_explosion" and returned so the
		/// environment can keep updating it.
		/// </summary>
		public ParticleWorldObject ShowExplosion()
		{
			ParticleWorldObject explosion = new ParticleWorldObject(environment, new Particles.RalvetecKaboom(Position, environment.Content.Particle), (int)TrainGameEnvironment.DrawPriorities.STEAM);
			environment.AddWorldObject(ID+"_explosion", explosion); 
			return explosion;

		}

		private void addGhost()
		{
			GhostTrainPart wag = new GhostTrainPart(environment, this);
			environment.AddWorldObject(wag.ID, wag);
		}
	}
}
