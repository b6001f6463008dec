using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Vision_Android
{
    /// <summary>
    /// The keyboard, game pad and touch states of this frame and the last, read once a frame by
    /// the screen manager.
    /// </summary>
    class InputState
    {
        public const int MaxInputs = 4;

        public KeyboardState[] CurrentKeyboardStates = new KeyboardState[MaxInputs];
        public GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];
        public KeyboardState[] LastKeyboardStates = new KeyboardState[MaxInputs];
        public GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];
        public TouchCollection TouchState;

        private MouseState mCurrentMouseState;
        private MouseState mLastMouseState;

        public void Update()
        {
            // The desktop has one keyboard, so every player reads the same state.
            KeyboardState keyboardState = Keyboard.GetState();

            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = keyboardState;
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }

            mLastMouseState = mCurrentMouseState;
            mCurrentMouseState = Mouse.GetState();

            TouchState = TouchPanel.GetState();

            if (TouchPanel.EnableMouseTouchPoint && TouchState.Count == 0)
            {
                TouchState = GetMouseTouchState();
            }
        }

        /// <summary>
        /// The left mouse button as a finger: pressed, moved while held, released for one frame.
        /// </summary>
        private TouchCollection GetMouseTouchState()
        {
            bool isDown = mCurrentMouseState.LeftButton == ButtonState.Pressed;
            bool wasDown = mLastMouseState.LeftButton == ButtonState.Pressed;
            Vector2 position = new Vector2(mCurrentMouseState.X, mCurrentMouseState.Y);

            if (!isDown && !wasDown)
            {
                return new TouchCollection();
            }

            TouchLocationState state = !wasDown ? TouchLocationState.Pressed : isDown ? TouchLocationState.Moved : TouchLocationState.Released;

            return new TouchCollection(new[] { new TouchLocation(1, state, position) });
        }

        /// <summary>
        /// A key that is down now and was up last frame. Without a controlling player every
        /// player is asked, and playerIndex tells which one pressed it.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                return CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key);
            }

            return IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                IsNewKeyPress(key, PlayerIndex.Four, out playerIndex);
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                return CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button);
            }

            return IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                IsNewButtonPress(button, PlayerIndex.Four, out playerIndex);
        }
    }
}
