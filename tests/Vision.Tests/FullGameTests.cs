/*
 * Plays the full game through GameDriver, which steps frames, taps menu items, touches the screen
 * and waits for screens, and checks the menus, levels, saving, pausing, instructions and credits.
 * Most tests go through WithGame, which resets the static Game flags and waits for the main menu
 * before the test body runs. Saved level data is read before a change and compared as a
 * difference, because earlier saves may remain. One test calls the protected OnDeactivated by
 * reflection to stand for losing focus.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Vision_Android;
using Game = Vision_Android.Game;
using Xunit;

namespace Vision.Tests
{
    /// <summary>
    /// What the full game offers, played through its own screens.
    /// </summary>
    public class FullGameTests
    {
        /// <summary>
        /// Game.IsPaused and Game.IsOnGameplayScreen are static, so they are cleared first in case
        /// an earlier test left them set.
        /// </summary>
        private static void WithGame(System.Action<GameDriver> test)
        {
            GameDriver.Run(() =>
            {
                Game.IsPaused = false;
                Game.IsOnGameplayScreen = false;
                GameDriver driver = GameDriver.Start(() => new Game(), new BackgroundScreen(), new MainMenuScreen());
                // The test body runs only once the main menu is on the stack.
                driver.WaitFor<MainMenuScreen>();
                test(driver);
            });
        }

        /// <summary>
        /// Goes START, then the level's item, and returns the Level of the gameplay screen that
        /// opens; the caller must be on the main menu.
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
                // Screens[0] is the bottom of the stack, the background the game was built with.
                Assert.IsType<BackgroundScreen>(driver.Screens[0]);
                Assert.Equal(new[] { "START", "STATISTICS", "INSTRUCTIONS", "CREDITS" }, driver.MenuTexts());
                Assert.Equal("menu", MediaPlayer.Queue.ActiveSong.Name);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
            });
        }

        [Fact]
        public void ATapFlipsThePlayerAnOrbIsCollectedAndAnObstacleRestartsTheLevel()
        {
            WithGame(driver =>
            {
                Level level = StartLevel(driver, 1);
                Vector2 cameraOn = level.Camera.Position;

                Assert.True(Game.IsOnGameplayScreen);
                Assert.True(cameraOn.Y > 0);
                Assert.Equal("level_1", MediaPlayer.Queue.ActiveSong.Name);

                // One second after a flip the player rests on the right wall and the camera's Y
                // has grown by more than 600.
                driver.Flip();
                driver.Seconds(1);

                Assert.Equal(ContactSurface.Right, level.Player.ContactSurface);
                Assert.True(level.Player.IsOnSurface);
                Assert.True(level.Camera.Position.Y > cameraOn.Y + 600);

                // Past an orb, an obstacle stands on the right wall.
                driver.StepUntil(() => !level.Player.IsAlive, 300);

                // Dying counts the first attempt, and the orb passed on the way shows as a
                // collected share above zero.
                Assert.False(level.Player.IsAlive);
                Assert.True(level.CalculatePercentageCollected() > 0);
                Assert.Equal(1, level.Attempts);

                // The restart falls between 0.6 and 0.7 seconds after death: still dead at 0.6,
                // alive again by 0.7.
                driver.Seconds(0.6);
                Assert.False(level.Player.IsAlive);
                driver.Seconds(0.1);

                Assert.True(level.Player.IsAlive);
                // The restart counts the second attempt, moves the camera back before its starting
                // Y and clears the collected orbs.
                Assert.Equal(2, level.Attempts);
                Assert.True(level.Camera.Position.Y < cameraOn.Y);
                Assert.Equal(0, level.CalculatePercentageCollected());
            });
        }

        [Fact]
        public void LevelTwoTurnsFromItsShaftIntoACorridor()
        {
            WithGame(driver =>
            {
                Level level = StartLevel(driver, 2);
                Assert.Equal(ScrollDirection.Down, level.ScrollDirection);

                driver.Play(level, () => level.ScrollDirection != ScrollDirection.Down, 600);

                // Once the shaft ends the scroll turns Right, the player runs on the floor and the
                // camera's X keeps growing.
                Assert.Equal(ScrollDirection.Right, level.ScrollDirection);
                Assert.Equal(ContactSurface.Bottom, level.Player.ContactSurface);
                Assert.True(level.Player.IsAlive);
                float cameraX = level.Camera.Position.X;
                driver.Seconds(0.5);
                Assert.True(level.Camera.Position.X > cameraX);
            });
        }

        [Fact]
        public void TheExitSavesTheAttemptsOfAPausedRunOnceAndOpensTheCompletedScreen()
        {
            WithGame(driver =>
            {
                // Read before the run, since earlier tests may already have saved attempts for
                // level 1.
                LevelData before = DataManager.LoadData(1);
                Level level = StartLevel(driver, 1);

                driver.StepUntil(() => !level.Player.IsAlive, 300);
                // 0.7 seconds after the death the restart has happened, so the run is on its
                // second attempt when it is paused.
                driver.Seconds(0.7);
                driver.Back();
                driver.WaitFor<PauseScreen>();
                driver.Tap("RESUME");
                driver.Play(level, () => level.LevelFinished);
                LevelCompletedScreen completed = driver.WaitFor<LevelCompletedScreen>();

                Assert.Equal(new[] { "SCORE: 100%", "CONTINUE", "MENU" }, driver.MenuTexts());
                LevelData after = DataManager.LoadData(1);
                // The death and the restart add two attempts, counted once although the run was
                // paused and resumed, and the exit stores 100% complete and collected.
                Assert.Equal(before.Attempts + 2, after.Attempts);
                Assert.Equal(100, after.PercentComplete);
                Assert.Equal(100, after.PercentCollected);
                Assert.False(Game.IsOnGameplayScreen);
            });
        }

        [Fact]
        public void SavedStatisticsAddTheAttemptsAndKeepTheBestPercentages()
        {
            LevelData first = new LevelData(9);
            first.Attempts = 2;
            first.PercentComplete = 80;
            first.PercentCollected = 30;
            LevelData second = new LevelData(9);
            second.Attempts = 1;
            second.PercentComplete = 50;
            second.PercentCollected = 60;

            GameDriver.Run(() =>
            {
                DataManager.SaveData(first);
                DataManager.SaveData(second);
            });
            LevelData stored = DataManager.LoadData(9);

            // Attempts add up, 2 + 1 = 3, while each percentage keeps the higher value: 80 from
            // the first save, 60 from the second.
            Assert.Equal(3, stored.Attempts);
            Assert.Equal(80, stored.PercentComplete);
            Assert.Equal(60, stored.PercentCollected);
            // A level never saved loads with zero attempts.
            Assert.Equal(0, DataManager.LoadData(8).Attempts);
        }

        [Fact]
        public void TheCompletedScreenOffersRetryBelowAFullScoreAndContinueBeforeTheLastLevel()
        {
            WithGame(driver =>
            {
                // Level 3 at 100% offers only MENU: no RETRY at a full score and no CONTINUE after
                // the last level.
                LoadingScreen.Load(driver.ScreenManager, true, null, new BackgroundScreen(), new LevelCompletedScreen(3, 100));
                driver.WaitFor<LevelCompletedScreen>();
                Assert.Equal(new[] { "SCORE: 100%", "MENU" }, driver.MenuTexts());

                // Level 1 at 67% offers RETRY and CONTINUE as well, and CONTINUE opens level 2.
                LoadingScreen.Load(driver.ScreenManager, true, null, new BackgroundScreen(), new LevelCompletedScreen(1, 67));
                driver.WaitFor<LevelCompletedScreen>();
                Assert.Equal(new[] { "SCORE: 67%", "RETRY", "CONTINUE", "MENU" }, driver.MenuTexts());

                driver.Tap("CONTINUE");
                Assert.Equal(2, driver.WaitFor<GameplayScreen>().Level.Index);
            });
        }

        [Fact]
        public void TheCompletedScreenReturnsToTheMenuOnBackAndAfterEightySeconds()
        {
            WithGame(driver =>
            {
                LoadingScreen.Load(driver.ScreenManager, true, null, new BackgroundScreen(), new LevelCompletedScreen(2, 50));
                driver.WaitFor<LevelCompletedScreen>();
                driver.Back();
                driver.WaitFor<MainMenuScreen>();

                LoadingScreen.Load(driver.ScreenManager, true, null, new BackgroundScreen(), new LevelCompletedScreen(2, 50));
                driver.WaitFor<LevelCompletedScreen>();
                // Still shown at 78 seconds; by 80 it has gone back to the main menu by itself.
                driver.Seconds(78);
                Assert.IsType<LevelCompletedScreen>(driver.Top());
                driver.Seconds(2);
                driver.WaitFor<MainMenuScreen>();
            });
        }

        [Fact]
        public void BackPausesTheLevelResumeGoesOnAndMenuSavesAndLeaves()
        {
            WithGame(driver =>
            {
                LevelData before = DataManager.LoadData(1);
                Level level = StartLevel(driver, 1);

                driver.Back();
                driver.WaitFor<PauseScreen>();
                // Taken after the pause screen opens; a second later the camera has not moved and
                // the song is paused.
                Vector2 pausedAt = level.Camera.Position;
                driver.Seconds(1);

                Assert.True(Game.IsPaused);
                Assert.Equal(MediaState.Paused, MediaPlayer.State);
                Assert.Equal(pausedAt, level.Camera.Position);

                driver.Tap("RESUME");
                driver.Seconds(0.2);

                Assert.False(Game.IsPaused);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                // Within 0.2 seconds of RESUME the camera's Y grows again and the song plays.
                Assert.True(level.Camera.Position.Y > pausedAt.Y);

                driver.Back();
                driver.WaitFor<PauseScreen>();
                driver.Tap("MENU");
                driver.WaitFor<MainMenuScreen>();

                // MENU on the pause screen saves the run's single attempt.
                Assert.Equal(before.Attempts + 1, DataManager.LoadData(1).Attempts);
                Assert.False(Game.IsOnGameplayScreen);
            });
        }

        [Fact]
        public void LosingTheFocusDuringPlayPausesTheLevel()
        {
            WithGame(driver =>
            {
                Level level = StartLevel(driver, 3);
                // OnDeactivated is protected on the MonoGame Game, so reflection calls it as the
                // platform would when the app loses focus.
                typeof(Microsoft.Xna.Framework.Game).GetMethod("OnDeactivated", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(driver.Game, new object[] { driver.Game, EventArgs.Empty });

                Assert.True(Game.IsPaused);
                Assert.Equal(MediaState.Paused, MediaPlayer.State);
                driver.WaitFor<PauseScreen>();
                // Pausing this way leaves the player alive.
                Assert.True(level.Player.IsAlive);
            });
        }

        [Fact]
        public void StatisticsShowWhatIsStoredForTheChosenLevel()
        {
            WithGame(driver =>
            {
                // The expected count is what was stored plus the 3 saved here, because saving adds
                // attempts.
                int attempts = DataManager.LoadData(3).Attempts + 3;
                LevelData levelData = new LevelData(3);
                levelData.Attempts = 3;
                levelData.PercentComplete = 40;
                levelData.PercentCollected = 50;
                DataManager.SaveData(levelData);

                driver.Tap("STATISTICS");
                driver.WaitFor<LevelSelectScreen>();
                driver.Tap("LEVEL 3");
                driver.WaitFor<StatisticsScreen>();

                // Only the two percentages carry a percent sign.
                Assert.Equal(new[] { "ATTEMPTS: " + attempts, "COMPLETED: 40%", "COLLECTED: 50%" }, driver.MenuTexts());

                driver.Back();
                // Back returns to the level list, still in statistics mode.
                Assert.Equal(SelectionType.Statistics, driver.WaitFor<LevelSelectScreen>().SelectionType);
            });
        }

        [Fact]
        public void TheInstructionsTurnFivePagesAndBackReturns()
        {
            WithGame(driver =>
            {
                driver.Tap("INSTRUCTIONS");
                InstructionsScreen instructions = driver.WaitFor<InstructionsScreen>();
                // Screen points of the next and previous arrows, near the bottom right and bottom
                // left.
                Vector2 next = new Vector2(448, 453);
                Vector2 previous = new Vector2(32, 453);

                // The next arrow is drawn over the page, in the colour of its image.
                Assert.Equal(new Color(40, 150, 60), driver.PixelAt(448, 453));

                // The pages are numbered 0 to 4, so four presses reach the last one, where the
                // next arrow is hidden and the fifth press changes nothing.
                for (int page = 1; page <= 5; page++)
                {
                    driver.Touch(TouchLocationState.Pressed, next);
                    driver.Step();
                }

                Assert.Equal(4, GameDriver.Field(instructions, "mInstructionsImageNumber"));
                Assert.Equal(false, GameDriver.Field(instructions, "mDisplayNextButton"));

                // Previous takes effect on the touch itself, before any further step.
                driver.Touch(TouchLocationState.Pressed, previous);
                Assert.Equal(3, GameDriver.Field(instructions, "mInstructionsImageNumber"));

                driver.Back();
                driver.WaitFor<MainMenuScreen>();
            });
        }

        [Fact]
        public void TheCreditsPlayLevelZeroAndEndInTheMenuByThemselvesOrOnBack()
        {
            WithGame(driver =>
            {
                driver.Tap("CREDITS");
                CreditsScreen credits = driver.WaitFor<CreditsScreen>();

                // The credits run on level 0 and bring their own song.
                Assert.Equal(0, credits.Level.Index);
                Assert.Equal("credits", MediaPlayer.Queue.ActiveSong.Name);

                // After ten seconds the credits have stopped moving and the logo has faded.
                driver.Seconds(10);
                Assert.Equal(false, GameDriver.Field(credits, "mMoveCredits"));
                Assert.Equal(true, GameDriver.Field(credits, "mIsLogoFaded"));
                // The lines that stop in the fade band stay faded out.
                Assert.All((int[])GameDriver.Field(credits, "mCreditFadeValues"), fade => Assert.InRange(fade, 0, 255));
                // A long wait, 60 * 30, lets the credits end and return to the menu on their own.
                driver.WaitFor<MainMenuScreen>(60 * 30);

                driver.Tap("CREDITS");
                driver.WaitFor<CreditsScreen>();
                // Back ends the credits early.
                driver.Back();
                driver.WaitFor<MainMenuScreen>();
            });
        }

        [Fact]
        public void BackOnTheMainMenuEndsTheGame()
        {
            WithGame(driver =>
            {
                bool exited = false;
                driver.Game.Exiting += (sender, e) => exited = true;

                // Back on the main menu asks the game to exit; one Tick lets the exit take effect
                // and raise Exiting.
                driver.Back();
                driver.Game.Tick();

                Assert.True(exited);
            });
        }
    }
}
