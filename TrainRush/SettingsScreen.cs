/*
 * Settings editor with four options in the first column and Save and Cancel in the second. load
 * copies the current Settings values into the controls. The Save button writes them back before
 * closing, while Cancel only closes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AppManager;

namespace TrainRush
{
	class SettingsScreen : FavMenuScreen
	{
		private MenuItemYesNo miGoOnDrag;
		private MenuItemYesNo miResetTutorial;
		private MenuItemList miMusicVolume;
		private MenuItemYesNo miOnlineScores;

		public SettingsScreen(ScreenManager sM)
			: base(sM, true, false)
		{
			MenuSize = screenManager.ScreenResolution * 0.8f;
			this.NrOfColumns = 2;

			// goOnDrag
			miGoOnDrag = new MenuItemYesNo("Go on drag");
			AddMenuItem(miGoOnDrag, 0);

			// MusicVolume
			List<String> musicVolume = new List<String>(11);
			// Capacity is 11 from construction, so the entries run from 0% to 100% in steps of 10,
			// with the first renamed Off.
			for (int i = 0; i < musicVolume.Capacity; i++)
			{
				musicVolume.Add((i * 10) + "%");
			}
			musicVolume[0] = "Off";
			miMusicVolume = new MenuItemList("Music volume", musicVolume);
			this.AddMenuItem(miMusicVolume, 0);

			// online scores
			miOnlineScores = new MenuItemYesNo("Enable online scores");
			AddMenuItem(miOnlineScores, 0);

			// miResetTutorial
			miResetTutorial = new MenuItemYesNo("Reset Tutorial");
			AddMenuItem(miResetTutorial, 0);

			// save cancel
			MenuItem save = new MenuItem("Save");
			AddMenuItem(save, 1);
			MenuItem cancel = new MenuItem("Cancel");
			AddMenuItem(cancel, 1);
			FastLayout(FavMenuItem);

			// cancel
			cancel.Size = new Vector2(cancel.Size.X / 2, cancel.Size.Y);
			// Cancel sits Offset in from the right and half of Offset up from the bottom; at
			// 800×600, a 120×40 button goes to (620, 530), and Save goes directly to its left at
			// (500, 530).
			cancel.Position = screenManager.ScreenResolution - cancel.Size - 
				new Vector2(FavMenuScreen.Offset, FavMenuScreen.Offset / 2);
			cancel.OnClick += (o, e) => { Remove(); };

			// save
			save.Size = cancel.Size;
			save.Position.X = cancel.Position.X - save.Size.X;
			save.Position.Y = cancel.Position.Y;
			save.OnClick += new EventHandler(this.save);

			load();
		}

        public override void OnApplyGraphics()
        {
            base.OnApplyGraphics();
        }

		private void load()
		{
			Settings settings = Settings.Get;

			// Yes/No controls use index 0 for Yes.
			miGoOnDrag.SelectedIndex = (settings.GoOnDrag ? 0 : 1);
			// Volume maps to a list index by tens, so 70 gives index 7; a value between steps,
			// such as 75, drops to 7.
			miMusicVolume.SelectedIndex = settings.MusicVolume / 10;
			// Reset Tutorial opens on No each time, so saving without touching it leaves
			// ShowTutorial unchanged.
			miResetTutorial.SelectedIndex = 1;
			miOnlineScores.SelectedIndex = (settings.OnlineScores ? 0 : 1);
		}

		private void save(object o, EventArgs e)
		{
			Settings settings = Settings.Get;
			settings.GoOnDrag = miGoOnDrag.SelectedIndex == 0;
			settings.MusicVolume = miMusicVolume.SelectedIndex * 10;
			// Yes shows the tutorial again; No leaves it as it was.
			settings.ShowTutorial |= (miResetTutorial.SelectedIndex == 0);
			settings.OnlineScores = (miOnlineScores.SelectedIndex == 0);

			Remove();
		}
	}
}
