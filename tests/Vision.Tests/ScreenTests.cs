/*
 * Checks the screen manager's rules with the tests' own screens: how screens come on and go off
 * over time, which one gets the input, how a covering screen hides those below it, when a key or
 * button counts as newly pressed, and how a menu answers a lifted finger and Back. The tests that
 * need a game start from the full game with every screen removed, so the manager holds only what
 * each test adds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Vision_Android;
using Game = Vision_Android.Game;
using Xunit;

namespace Vision.Tests
{
    /// <summary>
    /// The rules the screens rest on: transitions, focus and cover, new presses, and menus.
    /// </summary>
    public class ScreenTests
    {
        /// <summary>
        /// Counts each HandleInput call and sets its transition times in seconds, so input routing
        /// and timing can be read off directly.
        /// </summary>
        private class TestScreen : GameScreen
        {
            public int Inputs;

            public TestScreen(double onSeconds, double offSeconds)
            {
                TransitionOnTime = TimeSpan.FromSeconds(onSeconds);
                TransitionOffTime = TimeSpan.FromSeconds(offSeconds);
            }

            public override void HandleInput(InputState input)
            {
                Inputs++;
            }
        }

        /// <summary>
        /// A two-item menu in which only the second item records the player who selected it.
        /// Cancelling records the player and skips the base behaviour.
        /// </summary>
        private class TestMenu : MenuScreen
        {
            public PlayerIndex? Selected;
            public PlayerIndex? Cancelled;

            public TestMenu()
                : base("TEST")
            {
                MenuItems.Add(new MenuItem("FIRST"));
                MenuItems.Add(new MenuItem("SECOND"));
                MenuItems[1].Selected += (sender, e) => Selected = e.PlayerIndex;
            }

            protected override void OnCancel(PlayerIndex playerIndex)
            {
                Cancelled = playerIndex;
            }
        }

        private static void WithEmptyScreenManager(Action<GameDriver> test)
        {
            GameDriver.Run(() =>
            {
                // A reused driver already drops its screens when Start gets none, but a newly made
                // game still holds its start screens, so this loop clears them in either case.
                GameDriver driver = GameDriver.Start(() => new Game());

                foreach (GameScreen screen in driver.Screens)
                {
                    driver.ScreenManager.RemoveScreen(screen);
                }

                test(driver);
            });
        }

        [Fact]
        public void TheTopScreenGetsTheInputAndCoversTheOthersWhichFadeOffUnlessTheyAreTheBackground()
        {
            WithEmptyScreenManager(driver =>
            {
                BackgroundScreen background = new BackgroundScreen();
                TestScreen lower = new TestScreen(0.5, 0.5);
                driver.ScreenManager.AddScreen(background, null);
                driver.ScreenManager.AddScreen(lower, null);

                // A new screen starts fully off, at position 1. At 1/60 s a frame, 15 frames are
                // half of its 0.5 s, giving position 0.5; 16 more frames (31 in all, about 0.52 s)
                // finish the transition.
                Assert.Equal(ScreenState.TransitionOn, lower.ScreenState);
                Assert.Equal(1, lower.TransitionPosition);
                driver.Step(15);
                Assert.Equal(ScreenState.TransitionOn, lower.ScreenState);
                Assert.Equal(0.5, lower.TransitionPosition, 2);
                driver.Step(16);
                Assert.Equal(ScreenState.Active, lower.ScreenState);
                Assert.Equal(1, lower.TransitionAlpha);

                TestScreen upper = new TestScreen(0, 0);
                driver.ScreenManager.AddScreen(upper, null);
                int lowerInputs = lower.Inputs;
                // Over 31 frames the top screen gets input once per frame and the covered one gets
                // none. The covered screen goes off over its 0.5 s to Hidden, while the background
                // stays Active.
                driver.Step(31);

                Assert.Equal(ScreenState.Active, upper.ScreenState);
                Assert.Equal(31, upper.Inputs);
                Assert.Equal(lowerInputs, lower.Inputs);
                Assert.False(lower.IsActive);
                Assert.Equal(ScreenState.Hidden, lower.ScreenState);
                Assert.Equal(ScreenState.Active, background.ScreenState);

                // With zero time to go off, the exiting screen leaves the list at once, before any
                // frame.
                upper.ExitScreen();
                Assert.DoesNotContain(upper, driver.Screens);

                driver.Step(31);
                Assert.Equal(ScreenState.Active, lower.ScreenState);
                // The lower screen has 0.5 s to go off: after 15 frames it is still going off and
                // exiting, and after 31 it is gone.
                lower.ExitScreen();
                driver.Step(15);
                Assert.Equal(ScreenState.TransitionOff, lower.ScreenState);
                Assert.True(lower.IsExiting);
                driver.Step(16);
                Assert.DoesNotContain(lower, driver.Screens);
            });
        }

        [Fact]
        public void AKeyOrButtonIsNewWhenDownNowAndNotBeforeForTheControllingPlayerOrAnyone()
        {
            // No game is needed, because the states are set by hand. Index 2 is player Three and
            // index 1 is player Two. A null controlling player accepts anyone and reports who
            // pressed; a given player accepts only that index.
            InputState input = new InputState();
            PlayerIndex player;
            input.CurrentKeyboardStates[2] = new KeyboardState(Keys.Escape);
            input.CurrentGamePadStates[1] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.Back), new GamePadDPad());

            Assert.True(input.IsNewKeyPress(Keys.Escape, null, out player));
            Assert.Equal(PlayerIndex.Three, player);
            Assert.False(input.IsNewKeyPress(Keys.Escape, PlayerIndex.One, out player));
            Assert.True(input.IsNewButtonPress(Buttons.Back, null, out player));
            Assert.Equal(PlayerIndex.Two, player);
            Assert.True(input.IsNewButtonPress(Buttons.Back, PlayerIndex.Two, out player));
            Assert.False(input.IsNewButtonPress(Buttons.Back, PlayerIndex.Four, out player));

            // Once the last state equals the current one, the key is no longer new.
            input.LastKeyboardStates[2] = input.CurrentKeyboardStates[2];
            Assert.False(input.IsNewKeyPress(Keys.Escape, null, out player));
        }

        [Fact]
        public void AFingerLiftedOnAMenuItemSelectsItAndBackCancelsTheMenu()
        {
            WithEmptyScreenManager(driver =>
            {
                TestMenu menu = new TestMenu();
                driver.ScreenManager.AddScreen(menu, null);
                driver.Step();
                Vector2 second = menu.GetMenuItemBounds(1).Center.ToVector2();

                // A press selects nothing, and neither does a lift away from the item. Only a lift
                // within the item's bounds selects it, reported as player One for a menu with no
                // controlling player.
                driver.Touch(TouchLocationState.Pressed, second);
                driver.Touch(TouchLocationState.Released, new Vector2(second.X, 10));
                Assert.Null(menu.Selected);

                driver.Touch(TouchLocationState.Released, second);
                Assert.Equal(PlayerIndex.One, menu.Selected);

                TestMenu playersMenu = new TestMenu();
                driver.ScreenManager.AddScreen(playersMenu, PlayerIndex.Two);
                driver.Tap("SECOND");
                Assert.Equal(PlayerIndex.Two, playersMenu.Selected);

                // Back sends Escape on all four keyboards to the top menu only. The menu added for
                // player Two therefore cancels as Two, and the covered menu is untouched.
                driver.Back();
                Assert.Equal(PlayerIndex.Two, playersMenu.Cancelled);
                Assert.Null(menu.Cancelled);
            });
        }
    }
}
