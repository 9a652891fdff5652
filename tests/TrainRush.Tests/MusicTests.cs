/*
 * Plays a three-track normal round on the game host and checks its theme cue. After one frame the
 * cue plays at a volume derived from the music setting. It stops once the pause menu's Exit brings
 * back the title screen, and it stays silent when the setting is zero.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TrainRush.Tests
{
    public class MusicTests
    {
        [Fact]
        public void RoundPlaysTheThemeAtTheSetVolumeUnlessOffAndStopsOnLeaving()
        {
            GameHost.Run(() =>
            {
                GameHost.Reset();
                Settings.Get.ShowTutorial = false;
                Settings.Get.MusicVolume = 50;
                LevelSelectScreen.StartLevel(GameHost.Screens, 3, LevelFactory.GameMode.NORMAL, 0);
                // The cue is read from the round's private field right after StartLevel, so that
                // same object can still be checked after the round is gone.
                Cue theme = GameHost.Private<Cue>(GameHost.Top, "cue");
                GameHost.Frame();
                Assert.True(theme.IsPlaying);
                // At setting 50 the expected volume variable is 0.36 * 50 - 30 = -12, compared to
                // three decimals.
                Assert.Equal(0.36f * 50 - 30, theme.GetVariable("Volume"), 3);

                // Leaving through the pause menu's Exit.
                GameHost.Press(Keys.Escape);
                GameHost.Choose(4);
                Assert.IsType<TitleScreen>(GameHost.Top);
                Assert.False(theme.IsPlaying);

                Settings.Get.MusicVolume = 0;
                LevelSelectScreen.StartLevel(GameHost.Screens, 3, LevelFactory.GameMode.NORMAL, 0);
                theme = GameHost.Private<Cue>(GameHost.Top, "cue");
                GameHost.Frame();
                Assert.False(theme.IsPlaying);

                Settings.Get.MusicVolume = 100;
                // Volume goes back to 100 and the stack back to the title screen, so later tests
                // do not start muted or inside a round.
                GameHost.Reset();
            });
        }
    }
}
