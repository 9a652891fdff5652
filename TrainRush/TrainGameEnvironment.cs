/*
 * Holds the state of one level: the rails, the train factories at both ends of each rail, the
 * train parts registered for collisions, score and combo, and a spawn controller whose Pulse event
 * spawns trains. Update only advances the world while the state is CHOOCHOO; in that state it
 * shortens spawn delays over time, turns mouse drags into temporary rails, and ends a NORMAL level
 * once the clock has run out and no part is left. TrainPart calls RegisterTrainPart and
 * GoGameOver, and GameScreen reads State to decide when to leave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Particles;
using AppManager;
using AppManager.Environment;
using AppManager.Helpers;

namespace TrainRush
{
	class TrainGameEnvironment : GameEnvironment<TrainGameEnvironment>
  {
    /// <summary>
    /// When true, train parts also draw their rail line and any active curve.
    /// </summary>
    public bool DebugEnabled;
    public ContentLibrary Content { get; private set; }

		/// <summary>
		/// CHOOCHOO is running, FREEZE is paused, KABOOM follows a collision and YAY follows a
		/// completed level; only CHOOCHOO lets the world update.
		/// </summary>
		public enum GameState { CHOOCHOO, FREEZE, KABOOM, YAY }
		public enum DrawPriorities { RAIL, GHOST, TRAIN, STEAM, SIGNAL }
		public GameState State { get; private set; }

    public int Score { get; private set; }
		public int Combo { get; private set; }
    public int LevelId { get; private set; }

    public int AmountOfRails { get { return rails.Count; } }

		public LevelFactory.GameMode GameMode { get; private set; }

		/// <summary>
		/// SURVIVAL counts up the seconds played, while other modes count down the spawn
		/// controller's remaining time.
		/// </summary>
		public TimeSpan Time
		{
			get {
				if (GameMode == LevelFactory.GameMode.SURVIVAL)
					return TimeSpan.FromSeconds(timeSinceStart);
				return GetWorldObject<SpawnController>("spawnController").TimeLeft;
			}
		}

		public IEnumerable<TrainPart> Parts {
			get {
				return parts.Values;
			}
		}

    private List<TrainFactory> leftFactories = new List<TrainFactory>();
    private List<TrainFactory> rightFactories = new List<TrainFactory>();
    private List<PermanentRail> rails = new List<PermanentRail>();

    private Dictionary<string, TrainPart> parts = new Dictionary<string, TrainPart>();
    private List<DrawableWorldObject<TrainGameEnvironment>> explosions = new List<DrawableWorldObject<TrainGameEnvironment>>();

    private Locomotive selectedLocomotive = null;
    private TemporaryRail currentTempRail = null;

		private int hitsTillNextCombo;
		/// <summary>
		/// Both timers only advance in CHOOCHOO, so pausing also stops the survival clock and the
		/// difficulty ramp.
		/// </summary>
		private double timeSinceStart = 0;
		private double lastSpawnIncrease = 0;
    public TrainGameEnvironment(ContentLibrary content, LevelFactory.GameMode gameMode, int levelNameId)
    {
      Content = content;
			Combo = 1;
			hitsTillNextCombo = 4;
      State = GameState.CHOOCHOO;
			GameMode = gameMode;
      LevelId = levelNameId;

      SpawnController spawner = new SpawnController(this, 150);
      spawner.Pulse += spawnTrain;
      AddWorldObject("spawnController", spawner);

			Settings.Get.BonusWagonAvailable = true;
    }

    public override void Update(GameTime gameTime)
    {
			if (State == GameState.CHOOCHOO)
			{

				// Increase spawn chance every 15 seconds for added difficulty
				timeSinceStart += gameTime.ElapsedGameTime.TotalSeconds;
				// Delays shrink by 5% per step and compound, so a MaxDelay of 10 becomes 9.5 after
				// the first step and 9.025 after the second; the next step is measured from when
				// this one fired.
				if (timeSinceStart - lastSpawnIncrease > 15)
				{
					var spawner = GetWorldObject<SpawnController>("spawnController");
					spawner.MaxDelay *= 0.95;
					spawner.MinDelay *= 0.95;
					lastSpawnIncrease = timeSinceStart;
				}

        base.Update(gameTime);
        handleInput();
				if (GameMode == LevelFactory.GameMode.NORMAL)
				{
					// Both conditions are needed: when time is up, trains still on the board must
					// leave or crash before the level counts as complete.
					if (Time.TotalSeconds <= 0 && parts.Count == 0 
					){
						levelCompleted();
					}
				}
			}

			// Explosions are updated outside the state check so the explosion keeps animating
			// after KABOOM has stopped everything else.
			foreach(DrawableWorldObject<TrainGameEnvironment> e in explosions)
			{
				e.Update(gameTime);
			}
    }

    /// <summary>
    /// Handles the drag gesture: pressing on a part selects its locomotive, holding rebuilds a
    /// candidate temporary rail every frame, and releasing either commits that rail to the
    /// locomotive or drops it.
    /// </summary>
    private void handleInput()
    {
			if (InputManager.IsLeftMouseReleased())
			{
				TrainPart clickedPart = drawableWorldObjectAtPosition<TrainPart>(InputManager.MousePosition());
				// This runs before the release branch below clears selectedLocomotive, so it still
				// sees the locomotive chosen on press; a plain click on a train toggles it.
				if (clickedPart != null && clickedPart.Loco == selectedLocomotive)
				{
					clickedPart.Loco.Toggle();
				}
			}
			if (InputManager.IsLeftMouseHit() && selectedLocomotive == null)
			{
				TrainPart clickedPart = drawableWorldObjectAtPosition<TrainPart>(InputManager.MousePosition());

				if (clickedPart != null)
				{
					selectedLocomotive = clickedPart.Loco;
				}
			}
			if (selectedLocomotive != null)
			{
				if (InputManager.IsLeftMousePressed())
				{
					// A null node means the locomotive is on a temporary rail, so the start point
					// is taken from that rail's end node.
					INode location = selectedLocomotive.RailNode();
					if (location == null)
					{
						// Push location a little forward
						RailNode rn = (RailNode)((TemporaryRail)selectedLocomotive.Rail).End;
						location = new RailNode(rn.Rail, rn.RailPosition + 5);
					}
					PermanentRail referenceRail = null;
					float h = float.MaxValue;
					// The rail whose start Y is nearest the pointer is picked; the loop stops at
					// the first rail that is no closer, which finds the nearest only when rails
					// were added in order of Y.
					foreach (PermanentRail rail in rails)
					{
						if (Math.Abs(rail.StartPosition.Y - InputManager.MousePosition().Y) < h)
						{
							referenceRail = rail;
							h = Math.Abs(referenceRail.StartPosition.Y - InputManager.MousePosition().Y);
						}
						else
						{
							break;
						}
					}
					// X of destination set to pointer.
					float destX = InputManager.MousePosition().X;
					// The target is kept 30 pixels inside each edge of the 960-wide screen.
					destX = MathHelper.Clamp(destX, 30, 930);
					// Make Slope at most two y per one x
					Vector2 destination = referenceRail.PositionOnRail(destX);
					float slope = Math.Abs((destination.Y - location.Position.Y) / (destination.X - location.Position.X));

					// Example: start (100,100) and a target 200 lower at x=150 give slope 4, so
					// for a left-to-right train destX becomes 100+200*0.5=200, making the slope
					// exactly 2.
					if (slope > 2)
					{
						destX = location.Position.X + (selectedLocomotive.LeftToRight?1:-1)*Math.Abs(destination.Y - location.Position.Y) * 0.5f;
					}
					destX = MathHelper.Clamp(destX, 30, 930);

					INode dest = new RailNode(referenceRail, destX);

					// exchange if currentLoco drives right to left
					if (!selectedLocomotive.LeftToRight) {
						var temp = location;
						location = dest;
						dest = temp;
					}


					// The previous candidate's RailBlockOffset is carried over to the rebuilt one;
					// -1 means there was no previous candidate.
					int lastOffset = currentTempRail==null?-1:currentTempRail.RailBlockOffset;

					// create new tempraildrive
					slope = Math.Abs((dest.Position.Y - location.Position.Y) / (dest.Position.X - location.Position.X));
					// A candidate is only kept if it leads to another rail, runs left to right
					// after the swap (so the drag points along the direction of travel) and is no
					// steeper than 2.
					if (referenceRail != selectedLocomotive.Rail && location.Position.X <= dest.Position.X && slope <= 2)
					{
						// Counter is not advanced here, so candidates rebuilt every frame share
						// the name of the next committed rail.
						currentTempRail = new TemporaryRail(this, "temprail" + TemporaryRail.Counter, location, dest);
						if (lastOffset != -1)
							currentTempRail.RailBlockOffset = lastOffset;
					}
					else
					{
						currentTempRail = null;
					}
				}
				else
				{
					// left mouse released, so either cancel the temporary drive or place it
					if (currentTempRail != null)
					{
						// The post-increment names the rail with the current counter and then
						// advances it, so the next committed rail gets a new name.
						AddWorldObject("temprail" + TemporaryRail.Counter++, currentTempRail);
						selectedLocomotive.SwitchRail(currentTempRail);
					}
					currentTempRail = null;
					selectedLocomotive = null;
				}
			}
    }

    /// <summary>
    /// Pulse handler: it skips spawning once enough locomotives are out, then makes up to one try
    /// per factory, picking a random side and factory each time and stopping at the first factory
    /// that actually spawns.
    /// </summary>
    private void spawnTrain(object sender, EventArgs e)
    {
			// How many trains are out there?
			int trainsOnTracks = 0;
			foreach (var p in Parts)
				if (p is Locomotive) trainsOnTracks++;
        
			// Integer division sets the cap: 3 rails give 6 factories and 6*3/4 = 4 locomotives;
			// with no rails the cap is 0, so the method returns before indexing empty lists.
			if(trainsOnTracks >= (leftFactories.Count + rightFactories.Count) * 3 / 4) {
				// Things are getting too crazy!
				return;
			}

      for (int i = 0; i < leftFactories.Count + rightFactories.Count; i++)
      {
        TrainFactory f;
        if (GlobalRandom.Next(2) == 0)
        {
          f = leftFactories[GlobalRandom.Next(leftFactories.Count)];
        }
        else
        {
          f = rightFactories[GlobalRandom.Next(rightFactories.Count)];
        }
        
        if (f.SpawnPulse())
        {
          break;
        }
      }
    }

    public override void Draw(GameTime gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
    {
      // The candidate rail is not a world object until committed, so it is drawn here, after
      // everything else.
      base.Draw(gameTime, spriteBatch);

      if (currentTempRail != null)
      {
        currentTempRail.Draw(gameTime, spriteBatch);
      }
    }

		public void IncreaseScore(int score)
		{
			Score += score;
		}

		public void DecreaseScore(int score)
		{
			// Example: with 5 points, losing 10 leaves 0 rather than -5.
			Score = Math.Max(0, Score-score);
		}

		/// <summary>
		/// Each combo level needs four more hits than the last: 4 hits take combo 1 to 2, then 8
		/// more reach 3, then 12 more reach 4.
		/// </summary>
		public void AddComboHit()
		{
			hitsTillNextCombo--;
			if (hitsTillNextCombo <= 0)
			{
				Combo++;
				hitsTillNextCombo = Combo * 4;
			}
		}

		public void ResetCombo()
		{
			Combo = 1;
			hitsTillNextCombo = 4;
		}

    /// <summary>
    /// Dictionary.Add throws on a duplicate key; TrainPart registers each part once, under its
    /// unique ID.
    /// </summary>
    public void RegisterTrainPart(string key, TrainPart t)
    {
      parts.Add(key, t);
    }

    public void UnRegisterTrainPart(string key)
    {
      parts.Remove(key);
    }

    /// <summary>
    /// Builds one horizontal track at height y, with a factory at x=0 and one at x=960 joined by a
    /// permanent rail; object names include y. MaxDelay uses integer division, so 1 rail gives 30,
    /// 2 give 15 and 4 give 7.
    /// </summary>
    public void AddHorizontalRail(float y, int id)
    {
      TrainFactory leftFactory = new TrainFactory(this, new Vector2(0, y), id);
      TrainFactory rightFactory = new TrainFactory(this, new Vector2(960, y), id);
      PermanentRail r = TrainFactory.Connect(this, leftFactory, rightFactory);
      leftFactories.Add(leftFactory);
      rightFactories.Add(rightFactory);
      rails.Add(r);
      AddWorldObject("leftFactory" + y, leftFactory);
      AddWorldObject("rightFactory" + y, rightFactory);
      AddWorldObject("rail" + y, r);
			GetWorldObject<SpawnController>("spawnController").MaxDelay = 30/ leftFactories.Count;
    }

    public TrainFactory RandomRightFactory()
    {
      return rightFactories[GlobalRandom.Next(rightFactories.Count)];
    }

    public TrainFactory RandomLeftFactory()
    {
      return leftFactories[GlobalRandom.Next(leftFactories.Count)];
    }

    /// <summary>
    /// Returns the first object in drawableWorldObjects that is a T and whose ClickArea contains
    /// the mouse, or null if there is none.
    /// </summary>
    private T drawableWorldObjectAtPosition<T>(Vector2 position) where T : DrawableWorldObject<TrainGameEnvironment>
    {
			foreach (DrawableWorldObject<TrainGameEnvironment> p in drawableWorldObjects)
			{
				if (p.ClickArea.Contains((int)InputManager.MousePosition().X, (int)InputManager.MousePosition().Y) && p is T)
				{
					return (T)p;
				}
			}
			return null;
    }

		private void levelCompleted()
		{
			State = GameState.YAY;

			MessageScreen.Show("Level complete", Color.Black, 1, 60, false);
		}

		/// <summary>
		/// The explosion is kept in a list so that Update keeps animating it after KABOOM stops the
		/// world.
		/// </summary>
		public void GoGameOver(TrainPart t)
		{
      State = GameState.KABOOM;
			MessageScreen.Show("Game over", Color.Black, 1, 60, false);
			explosions.Add(t.ShowExplosion());
		}

		/// <summary>
		/// Any state other than FREEZE, including KABOOM and YAY, goes to FREEZE, and FREEZE always
		/// returns to CHOOCHOO.
		/// </summary>
		public void TogglePause()
		{
			if (State == GameState.FREEZE)
				State = GameState.CHOOCHOO;
			else
				State = GameState.FREEZE;
		}

		public void TogglePause(bool paused)
		{
			if (paused)
				State = GameState.FREEZE;
			else
				State = GameState.CHOOCHOO;
		}

  }
}
