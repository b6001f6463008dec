/*
 * Runs as a drawable game component that reads input once each frame, then updates screens from
 * the top of the stack down; that order decides which screen gets input and which are covered. The
 * first screen found on or fading on takes the input. Every screen below it is told that another
 * screen has focus and covers it. Drawing copies the list and goes bottom first, so upper screens
 * paint over lower ones. Screens added before initialization get their content when the component
 * loads; later ones load when added.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Vision_Android
{
    /// <summary>
    /// Holds the stack of screens: updates each of them, gives the input to the topmost one that
    /// is on, and draws every screen that is not hidden, the bottom one first.
    /// </summary>
    class ScreenManager : DrawableGameComponent
    {
        private List<GameScreen> mScreens = new List<GameScreen>();
        private List<GameScreen> mScreensToUpdate = new List<GameScreen>();
        private InputState mInput = new InputState();
        private Texture2D mBlankTexture;
        private bool mIsInitialized;

        public SpriteBatch SpriteBatch { get; private set; }

        public SpriteFont Font { get; private set; }

        public ScreenManager(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // The flag is set after base.Initialize, which runs LoadContent and loads the screens
            // already added; from then on AddScreen and RemoveScreen load and unload content
            // themselves.
            mIsInitialized = true;
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            // A back buffer 1280 high gives a ratio of 1.6 and the larger font; one 800 high gives
            // 1.0 and the smaller.
            Font = Game.Content.Load<SpriteFont>(DisplayUtils.VerticalResolutionDifferential < 1.5 ? "Fonts/futura_18" : "Fonts/futura_28");

            mBlankTexture = new Texture2D(GraphicsDevice, 1, 1);
            mBlankTexture.SetData(new[] { Color.White });

            foreach (GameScreen screen in mScreens)
            {
                screen.LoadContent();
            }
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in mScreens)
            {
                screen.UnloadContent();
            }
        }

        public override void Update(GameTime gameTime)
        {
            mInput.Update();

            // A copy, so screens may add or remove screens while they are updated.
            mScreensToUpdate.Clear();
            mScreensToUpdate.AddRange(mScreens);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            while (mScreensToUpdate.Count > 0)
            {
                GameScreen screen = mScreensToUpdate[mScreensToUpdate.Count - 1];
                mScreensToUpdate.RemoveAt(mScreensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Example with menu A below menu B: B is updated first and, being Active, takes
                // the input. A is then told it is covered, so it fades off and turns Hidden and is
                // no longer drawn.
                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(mInput);
                        otherScreenHasFocus = true;
                    }

                    coveredByOtherScreen = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in GetScreens())
            {
                if (screen.ScreenState != ScreenState.Hidden)
                {
                    screen.Draw(gameTime);
                }
            }
        }

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            if (mIsInitialized)
            {
                screen.LoadContent();
            }

            mScreens.Add(screen);
        }

        public void RemoveScreen(GameScreen screen)
        {
            if (mIsInitialized)
            {
                screen.UnloadContent();
            }

            mScreens.Remove(screen);
            // Dropping the screen from the copy too means a screen removed during this frame's
            // update is not updated again.
            mScreensToUpdate.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            return mScreens.ToArray();
        }

        /// <summary>
        /// Darkens everything drawn so far, by alpha from 0 (nothing) to 1 (black).
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            SpriteBatch.Begin();
            // The fade is the 1x1 white texture stretched over the viewport and tinted black
            // scaled by alpha.
            SpriteBatch.Draw(mBlankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.Black * alpha);
            SpriteBatch.End();
        }
    }
}
