/*
 * Plays the Lite edition through its own screens and checks its menus, songs, the ad banner's
 * place and visibility, interstitial ads, the store page, and moving the app to the background.
 * The Lite assembly is referenced under an extern alias because its types share namespaces with
 * the full program, so they are named through Lite::. Before each test body, WithGame resets the
 * edition's static state, starts or reuses its one driver on the game thread, and waits for the
 * main menu. StartLevel reaches a level by tapping through the menus as a user would.
 */
extern alias Lite;

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Lite::Android.App;
using Lite::Vision_Android;
using Lite::Vision_Android_Lite;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;
using Game = Lite::Vision_Android_Lite.Game;

namespace Vision.Tests
{
    /// <summary>
    /// What the Lite edition offers, played through its own screens.
    /// </summary>
    public class LiteGameTests
    {
        private static void WithGame(Action<GameDriver> test)
        {
            GameDriver.Run(() =>
            {
                // These statics outlive a test because the game object is reused. Each test
                // therefore starts with a fresh Activity, unpaused and off the gameplay screen.
                Game.Activity = new Activity();
                Game.IsPaused = false;
                Game.IsOnGameplayScreen = false;
                GameDriver driver = GameDriver.Start(() => new Game(), new BackgroundScreen(), new MainMenuScreen());
                driver.WaitFor<MainMenuScreen>();
                test(driver);
            });
        }

        /// <summary>
        /// Taps START and then the numbered level, and returns the level once its gameplay screen
        /// has the focus and has come on.
        /// </summary>
        private static Level StartLevel(GameDriver driver, int index)
        {
            driver.Tap("START");
            driver.WaitFor<LevelSelectScreen>();
            driver.Tap("LEVEL " + index);

            return driver.WaitFor<GameplayScreen>().Level;
        }

        [Fact]
        public void StartShowsTheMainMenuWithItsSong()
        {
            WithGame(driver =>
            {
                Assert.IsType<BackgroundScreen>(driver.Screens[0]);
                Assert.Equal(new[] { "START", "SETTINGS", "BUY GAME" }, driver.MenuTexts());
                Assert.Equal("menu", MediaPlayer.Queue.ActiveSong.Name);
            });
        }

        [Fact]
        public void TheTrialEndsALevelOnTheGameOverScreenAndTheBannerMovesOnTheWay()
        {
            WithGame(driver =>
            {
                driver.Tap("START");
                driver.WaitFor<LevelSelectScreen>();

                Assert.True(AdManager.IsAdViewShown);
                Assert.Equal(AdManager.AdPositions.Bottom, AdManager.AdViewPosition);

                driver.Tap("LEVEL 1");
                Level level = driver.WaitFor<GameplayScreen>().Level;
                // Play taps before obstacles, so the run lasts; by 29.3 s of level time the banner
                // is expected at the top.
                driver.Play(level, () => level.LevelTimer.TotalSeconds >= 29.3);

                Assert.Equal(AdManager.AdPositions.Top, AdManager.AdViewPosition);

                // The trial cuts the level off. A loading screen comes up while the level is
                // unfinished, the timer stops between 30.5 and 30.6 s, and the game-over screen
                // brings the banner back down and plays its own song.
                driver.Play(level, () => driver.Top() is LoadingScreen);
                driver.WaitFor<LevelCompletedScreen>();

                Assert.InRange(level.LevelTimer.TotalSeconds, 30.5, 30.6);
                Assert.False(level.LevelFinished);
                Assert.Equal(AdManager.AdPositions.Bottom, AdManager.AdViewPosition);
                Assert.Equal("level_completed", MediaPlayer.Queue.ActiveSong.Name);
                Assert.False(Game.IsOnGameplayScreen);
            });
        }

        [Fact]
        public void EveryFifthDeathShowsAnInterstitialAd()
        {
            WithGame(driver =>
            {
                Level level = StartLevel(driver, 2);
                int shown = AdManager.InterstitialAdsShown;

                // Each pass waits up to ten seconds for a death, steps one frame, then waits up to
                // a second for the respawn. The count is checked before each death, so it must
                // stay the same after deaths one to four and rise by one only after the fifth. Six
                // attempts are the first run plus five respawns.
                for (int death = 1; death <= 5; death++)
                {
                    Assert.Equal(shown, AdManager.InterstitialAdsShown);
                    driver.StepUntil(() => !level.Player.IsAlive, 600);
                    driver.Step();
                    driver.StepUntil(() => level.Player.IsAlive, 60);
                }

                Assert.Equal(6, level.Attempts);
                Assert.Equal(shown + 1, AdManager.InterstitialAdsShown);
            });
        }

        [Fact]
        public void TheGameOverScreenOffersTheGameAndReturnsToTheMenuOnMenuBackAndItsTimeLimit()
        {
            WithGame(driver =>
            {
                // Puts the game-over screen straight over a fresh background, without playing a
                // level.
                LoadingScreen.Load(driver.ScreenManager, true, null, new BackgroundScreen(), new LevelCompletedScreen());
                driver.WaitFor<LevelCompletedScreen>();
                Assert.Equal(new[] { "BUY GAME", "MENU" }, driver.MenuTexts());
                // The banner is shown here so that leaving by MENU can be seen to hide it.
                AdManager.DisplayAdView();
                driver.Tap("MENU");
                driver.WaitFor<MainMenuScreen>();
                Assert.False(AdManager.IsAdViewShown);

                LoadingScreen.Load(driver.ScreenManager, true, null, new BackgroundScreen(), new LevelCompletedScreen());
                driver.WaitFor<LevelCompletedScreen>();
                driver.Back();
                driver.WaitFor<MainMenuScreen>();

                LoadingScreen.Load(driver.ScreenManager, true, null, new BackgroundScreen(), new LevelCompletedScreen());
                driver.WaitFor<LevelCompletedScreen>();
                // The screen has a time limit. It is still on top after 78 s (4680 frames) and has
                // given way to the main menu once two more seconds and WaitFor have run.
                driver.Seconds(78);
                Assert.IsType<LevelCompletedScreen>(driver.Top());
                driver.Seconds(2);
                driver.WaitFor<MainMenuScreen>();
            });
        }

        [Fact]
        public void PauseMovesTheBannerDownAndResumePutsItBackWhereItWas()
        {
            WithGame(driver =>
            {
                Level level = StartLevel(driver, 3);
                Assert.Equal(AdManager.AdPositions.Top, AdManager.AdViewPosition);

                driver.Back();
                driver.WaitFor<PauseScreen>();
                Assert.Equal(AdManager.AdPositions.Bottom, AdManager.AdViewPosition);
                Assert.Equal(MediaState.Paused, MediaPlayer.State);

                // Tap steps one frame after the input, so the banner, the pause flag and the music
                // must already be restored by then.
                driver.Tap("RESUME");
                Assert.Equal(AdManager.AdPositions.Top, AdManager.AdViewPosition);
                Assert.False(Game.IsPaused);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);

                driver.Back();
                driver.WaitFor<PauseScreen>();
                driver.Tap("MENU");
                driver.WaitFor<MainMenuScreen>();
                Assert.False(AdManager.IsAdViewShown);
                Assert.False(Game.IsOnGameplayScreen);
            });
        }

        [Fact]
        public void SettingsOpenTheInstructionsWithTheBannerHiddenWhileTheyShow()
        {
            WithGame(driver =>
            {
                driver.Tap("SETTINGS");
                driver.WaitFor<SettingsScreen>();
                Assert.True(AdManager.IsAdViewShown);

                driver.Tap("INSTRUCTIONS");
                driver.WaitFor<InstructionsScreen>();
                Assert.False(AdManager.IsAdViewShown);
                // Reads one pixel of the drawn instructions frame; it must have exactly this
                // colour.
                Assert.Equal(new Color(40, 150, 60), driver.PixelAt(448, 453));

                driver.Back();
                driver.WaitFor<SettingsScreen>();
                Assert.True(AdManager.IsAdViewShown);

                driver.Back();
                driver.WaitFor<MainMenuScreen>();
                Assert.False(AdManager.IsAdViewShown);
            });
        }

        [Fact]
        public void BuyGameOpensTheWebStorePageAndStartsTheGameAgain()
        {
            WithGame(driver =>
            {
                StringWriter console = new StringWriter();
                TextWriter standardOutput = Console.Out;
                // Game.Instance is private, so it is read by reflection; a different game becoming
                // current shows that buying started a new one.
                PropertyInfo instance = typeof(Microsoft.Xna.Framework.Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static);

                // The new game runs in a window of its own until it ends; a user closes it.
                void BuyAndClose()
                {
                    object shown = instance.GetValue(null);
                    object newGame = null;
                    // Tapping BUY GAME blocks the game thread while the new game runs, so this
                    // thread acts as the user. It polls every 100 ms until the activity has a
                    // content view and a different game is current, waits two seconds, then exits
                    // that game, which lets the tap return.
                    Thread user = new Thread(() =>
                    {
                        while (Game.Activity.ContentView == null || instance.GetValue(null) == shown)
                        {
                            Thread.Sleep(100);
                        }

                        Thread.Sleep(2000);
                        newGame = instance.GetValue(null);
                        ((Microsoft.Xna.Framework.Game)newGame).Exit();
                    });

                    user.Start();
                    driver.Tap("BUY GAME");
                    user.Join();

                    Assert.IsType<Game>(newGame);
                    Assert.NotSame(shown, newGame);
                }

                // Opening the store page shows only as a line written to the console, so the
                // output is captured. Both buys must write the same line, and carriage returns are
                // stripped so line endings do not matter.
                Console.SetOut(console);
                BuyAndClose();
                Assert.Equal("menu", MediaPlayer.Queue.ActiveSong.Name);

                // Buying again lets go of the first new game: collecting it ends no game that runs.
                BuyAndClose();
                Console.SetOut(standardOutput);
                GC.Collect();
                GC.WaitForPendingFinalizers();

                Assert.Equal(String.Concat(Enumerable.Repeat("Opened http://play.google.com/store/apps/details?id=com.melsarelsoftware.visionthegame\n", 2)), console.ToString().Replace("\r", ""));
                // The original game must still step after both new games are gone.
                driver.Step(10);
            });
        }

        [Fact]
        public void BackOnTheMainMenuMovesTheAppToTheBackground()
        {
            WithGame(driver =>
            {
                driver.Back();

                // Back on the main menu is expected to put the activity's task into the
                // background.
                Assert.True(Game.Activity.IsTaskInBackground);
            });
        }
    }
}
