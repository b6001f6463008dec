/*
 * Runs a credits screen that plays level 0 in the background, scrolls lines from a credits text
 * file upward, and returns to the main menu. LoadContent must run LoadFont and LoadLevel before
 * LoadCredits, because the starting positions use the line padding and the level height. Update
 * moves every line by a fixed amount each frame until the game logo settles, and it fades the
 * centred logo after a delay. Draw shows only the lines inside the band between the viewport
 * bottom and the level's lower edge, fading plain lines near the top of that band. Back or Escape,
 * or finishing the level, loads the main menu.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Vision_Android
{
    class CreditsScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Measured in seconds against mLogoDisplayTimer in Update; the logo only starts fading
        /// once the timer reaches this value.
        /// </summary>
        const int mLogoDisplayDuration = 4;         // logo displays for 4 seconds.
        ContentManager mContent;                    // content loader.
        Viewport mViewport;                         // the game viewport.
        SpriteBatch mSpriteBatch;                   // sprite batch.
        Level mLevel;                               // level.
        int mLevelIndex;                            // current level index
        Texture2D mLogoTexture;                     // logo texture.
        Texture2D mGameLogoTexture;                 // game logo texture.
        int mTitlePadding;                          // title padding.
        string mTitleString;                        // title string.
        float mCreditsSpeed;                        // credits scrolling speed.
        float mCreditsPadding;                      // line padding in credits.
        int mCreditsStart;                          // ypos where credits start.
        int mCreditsEnd;                            // ypos where credits end.
        /// <summary>
        /// Together with mFadeDelay, the logo loses 3 steps every 0.035 s, so 255 reaches 0 after
        /// 85 steps, about 2.98 seconds.
        /// </summary>
        int mFadeIncrement = 3;                     // fade increment for fade animation.
        double mFadeDelay = 0.035;                  // delay for fade animation.
        bool mIsLogoFaded = false;                  // tells if logo has faded.
        SpriteFont mCreditsFont;                    // font for credits.
        SpriteFont mTitleFont;                      // font for title.
        Vector2 mTitlePosition;                     // title string position.
        Vector2 mTitleOrigin;                       // title string origin.
        List<string> mCredits;                      // credits array.
        Vector2[] mPositions;                       // positions array for credit lines.
        /// <summary>
        /// Starts fully opaque; because 255 is a multiple of 3, it lands exactly on 0 and never
        /// goes negative before the logo stops drawing.
        /// </summary>
        int mLogoFadeValue = 255;                   // fade value for logo.
        float mLogoDisplayTimer;                    // logo display timer.
        /// <summary>
        /// One entry per credit line, each starting at 255 and lowered only while that line sits in
        /// the fade zone in Draw.
        /// </summary>
        int[] mCreditFadeValues;                    // fade for credits above game logo.
        /// <summary>
        /// Cleared in Draw when the "VISION" line reaches its resting point; nothing sets it back
        /// to true.
        /// </summary>
        bool mMoveCredits;                          // tells if credits still move.
        float scale;                                // display scale.

        #endregion

        #region AccessMethods

        public ContentManager Content
        {
            get { return mContent; }
        }

        public Level Level
        {
            get { return mLevel; }
        }

        #endregion

        #region Initialization
 
        public  CreditsScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            mLevelIndex = 0;
            mTitleString = "CREDITS";
            mMoveCredits = true;
            // The same 1.5 threshold picks the large fonts and logos, so the scale is halved
            // there: a differential of 2.0 gives 1.0, while 1.2 gives 1.2.
            if(DisplayUtils.VerticalResolutionDifferential >= 1.5)
            {
                scale = 0.5f * DisplayUtils.VerticalResolutionDifferential;
            }
            else
            {
                scale = 1f * DisplayUtils.VerticalResolutionDifferential;
            }
            
        }
   
        public override void LoadContent()
        {
            // The manager is created only once, so reloading reuses it instead of building a
            // second one.
            if (mContent == null)
            {
                mContent = new ContentManager(ScreenManager.Game.Services, "Content");
            }
            mSpriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);
            mViewport = ScreenManager.GraphicsDevice.Viewport;
            LoadFont();
            LoadLevel();
            LoadLogo();
            // Lines start at the bottom edge, and Draw needs Y strictly less than this, so the
            // first line appears only after its first move.
            mCreditsStart = mViewport.Height;
            // Needs mLevel, so it must follow LoadLevel; with a 64-pixel tile the offset is 64 /
            // 1.45 = 44.1, which truncates to 44.
            mCreditsEnd = mLevel.Height * Tile.Height - (int)(Tile.Height / 1.45);
            // Runs last because the line positions depend on mCreditsStart and mCreditsPadding.
            LoadCredits();
        }

        void LoadFont()
        {
            if (DisplayUtils.VerticalResolutionDifferential < 1.5)
            {
                mTitleFont = mContent.Load<SpriteFont>("Fonts/futura_18");
                mCreditsFont = mContent.Load<SpriteFont>("Fonts/futura_13");
                // At scale 1.0 this gives a 50-pixel title margin, 36.66 pixels between lines and
                // 1.33 pixels of scroll per update.
                mTitlePadding = Convert.ToInt32(50 * scale);
                mCreditsPadding = 36.66f * scale;
                mCreditsSpeed = 1.33f * scale;
            }
            else
            {
                mTitleFont = mContent.Load<SpriteFont>("Fonts/futura_28");
                mCreditsFont = mContent.Load<SpriteFont>("Fonts/futura_18");
                mTitlePadding = Convert.ToInt32(80 * scale);
                mCreditsPadding = 55f * scale;
                mCreditsSpeed = 2f * scale;
            }
            mTitleOrigin = Vector2.Zero;
            // Centres the title with the same 1.85 * scale factor that Draw passes, so the
            // measured width matches what is drawn.
            mTitlePosition = new Vector2((mViewport.Width - (mTitleFont.MeasureString(mTitleString) * scale * 1.85f).X) / 2f, mTitlePadding);
        }
        
        void LoadLevel()
        {
            // UnloadContent empties the whole shared ContentManager, including fonts and textures,
            // not just the level.
            if (mLevel != null)
            {
                UnloadContent();
            }
            // mLevelIndex is only ever 0 here, so this reads "Content/Levels/0.txt".
            string levelPath = string.Format("Content/Levels/{0}.txt", mLevelIndex);
            using (Stream fileStream = TitleContainer.OpenStream(levelPath))
            {
                // The stream is disposed when the using block ends, so the Level constructor has
                // to finish reading it before returning.
                mLevel = new Level(Content, mViewport, fileStream, mLevelIndex, levelPath);
            }
        }

        void LoadCredits()
        {
            string creditsPath = "Content/Credits/credits.txt";
            using(Stream fileStream = TitleContainer.OpenStream(creditsPath))
            {
                List<string> credits = new List<string> ();
                using (StreamReader reader = new StreamReader(fileStream))
                {
                    string line = reader.ReadLine();
                    // Every line is kept, blank ones included, so an empty line still takes up one
                    // padding step of space.
                    while (line != null)
                    {
                        credits.Add(line);
                        line = reader.ReadLine();
                    }
                }
                mCredits = credits;
                mPositions = new Vector2[credits.Count];
                mCreditFadeValues = new int[credits.Count];
                for (int i = 0; i < credits.Count; i++)
                {
                    float offset = i * mCreditsPadding;
                    // X is the viewport centre; Draw subtracts half the text width from a copy, so
                    // the stored X stays centred.
                    mPositions[i] = new Vector2(mViewport.Width / 2, mCreditsStart + offset);
                    mCreditFadeValues[i] = 255;
                }
            }
        }

        void LoadLogo()
        {
            if (DisplayUtils.VerticalResolutionDifferential < 1.5)
            {
                mLogoTexture = mContent.Load<Texture2D>("Overlays/credits_logo_small");
                mGameLogoTexture = mContent.Load<Texture2D>("Overlays/game_logo_small");
            }
            else
            {
                mLogoTexture = mContent.Load<Texture2D>("Overlays/credits_logo_large");
                mGameLogoTexture = mContent.Load<Texture2D>("Overlays/game_logo_large");
            }
            
        }

        /// <summary>
        /// Releases every asset loaded through mContent.
        /// </summary>
        public override void UnloadContent()
        {
            mContent.Unload();
        }

        #endregion

        #region Draw

        /// <summary>
        /// This is called when the screen should draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = mSpriteBatch;
            Viewport viewport = mViewport;

            Vector2 screenSize = new Vector2(viewport.Width, viewport.Height);
            // The logo is scaled, centred on screen and pushed 5 pixels down in logoRect.
            Vector2 textureSize = new Vector2(mLogoTexture.Width * scale, mLogoTexture.Height * scale);
            Vector2 textureOffset = (screenSize - textureSize) / 2f;

            Rectangle logoRect = new Rectangle((int)textureOffset.X, (int)textureOffset.Y + 5, (int)textureSize.X, (int)textureSize.Y);
            byte fadeValue = (byte)mLogoFadeValue;
            spriteBatch.Begin();

            mSpriteBatch.GraphicsDevice.Clear(Color.Black);

            spriteBatch.DrawString(mTitleFont, mTitleString, mTitlePosition, Color.White, 0.0f, mTitleOrigin, 1.85f * scale, SpriteEffects.None, 0f);
            if (!mIsLogoFaded)
            {
                // All four channels share the fade value, so colour and alpha dim together under
                // SpriteBatch's default premultiplied alpha blending.
                spriteBatch.Draw(mLogoTexture, logoRect, new Color(fadeValue, fadeValue, fadeValue, fadeValue));
            }
            for (int i = 0; i < mCredits.Count; i++)
            {
                string line = mCredits[i];
                Vector2 position = mPositions[i];
                Vector2 origin = new Vector2();
                // Built for every line but used only by the "VISION" branch.
                Rectangle gameLogoPosition = new Rectangle((int)((mViewport.Width - mGameLogoTexture.Width * scale) / 2f), (int)position.Y, (int)(mGameLogoTexture.Width * scale), (int)(mGameLogoTexture.Height * scale));
                // Lines at or below the viewport bottom, or at or above mCreditsEnd, are skipped.
                if (Convert.ToInt32(position.Y) < mCreditsStart && Convert.ToInt32(position.Y) > mCreditsEnd)
                {
                    // An exact, case-sensitive match; this line uses the title font at plain scale
                    // rather than 1.85 * scale.
                    if (line.Equals("THANKS FOR PLAYING"))
                    {
                        Vector2 size = mTitleFont.MeasureString(line) * scale;
                        position.X -= size.X / 2f;
                        spriteBatch.DrawString(mTitleFont, line, position, Color.White, 0f, origin, scale, SpriteEffects.None, 1f);
                    }
                    else if(line.Equals("VISION"))
                    {
                        // The resting point is halfway between mCreditsEnd and the viewport
                        // bottom; with height 480 and end 300 it is 180 / 2 + 300 = 390.
                        if(position.Y >= (mViewport.Height - mCreditsEnd) / 2 + mCreditsEnd)
                        {
                            spriteBatch.Draw(mGameLogoTexture, gameLogoPosition, Color.White);
                        }
                        else
                        {
                            // Once the line passes the resting point, the logo is pinned there and
                            // all scrolling stops, so it stays at most one speed step past it.
                            gameLogoPosition.Y = (mViewport.Height - mCreditsEnd) / 2 + mCreditsEnd;
                            spriteBatch.Draw(mGameLogoTexture, gameLogoPosition, Color.White);
                            mMoveCredits = false;
                        }
                    }
                    else
                    {
                        // Plain lines within one tile height above mCreditsEnd fade; at 4 per
                        // drawn frame, 255 reaches 0 on the 64th frame.
                        if (position.Y <= mCreditsEnd + Tile.Height)
                        {
                            Vector2 size = mCreditsFont.MeasureString(line) * scale;
                            position.X -= size.X / 2f;
                            // Fade values drop by 4 on every drawn frame and stop at 0, so a line
                            // that stays in the band stays faded out.
                            mCreditFadeValues[i] = Math.Max(0, mCreditFadeValues[i] - 4);
                            // This Color constructor keeps alpha at 255, so the text darkens
                            // toward the black background instead of turning transparent.
                            spriteBatch.DrawString(mCreditsFont, line, position, new Color((byte)mCreditFadeValues[i], (byte)mCreditFadeValues[i], 
                                (byte)mCreditFadeValues[i]), 0f, origin, scale, SpriteEffects.None, 1f);
                        }
                        else
                        {
                            Vector2 size = mCreditsFont.MeasureString(line) * scale;
                            position.X -= size.X / 2f;
                            spriteBatch.DrawString(mCreditsFont, line, position, Color.White, 0f, origin, scale, SpriteEffects.None, 1f);
                        }
                    }
                }
            }
            spriteBatch.End();
            // Called after End, so the level receives the batch outside this screen's Begin/End
            // pair and draws over the credits.
            mLevel.Draw(gameTime, mSpriteBatch);
            if (TransitionPosition > 0)
            {
                // During a transition, TransitionAlpha below 1 darkens the whole frame.
                ScreenManager.FadeBackBufferToBlack(1f - TransitionAlpha);
            }
        }

        #endregion

        #region Update
  
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The base update runs first so that IsActive reflects the current transition and
            // focus state.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (IsActive)
            {
                mLevel.Update(gameTime);
                if (mLevel.LevelFinished)
                {
                    // Locking the camera stops further camera movement while the main menu loads.
                    mLevel.IsCameraAllowedToMove = false;
                    LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
                }
                if (mMoveCredits)
                {
                    for (int i = 0; i < mPositions.Length; i++)
                    {
                        // The step is per update, not per second; at 60 updates a second, 1.33
                        // pixels is about 80 pixels per second.
                        mPositions[i].Y -= mCreditsSpeed;
                    }
                }
                if (!mIsLogoFaded)
                {
                    mLogoDisplayTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (mLogoDisplayTimer >= mLogoDisplayDuration)
                    {
                        // Counts down the delay between fade steps and resets it to 0.035 after
                        // each step.
                        mFadeDelay -= gameTime.ElapsedGameTime.TotalSeconds;
                        if (mFadeDelay <= 0)
                        {
                            mLogoFadeValue -= mFadeIncrement;
                            if (mLogoFadeValue <= 0)
                            {
                                mIsLogoFaded = true;
                            }
                            mFadeDelay = 0.035;
                        }
                    }
                }
            }
        }

        #endregion

        #region HandleInput

        public override void HandleInput(InputState input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            PlayerIndex launcher;

            // Either the Back button or the Escape key from the controlling player leaves the
            // screen; the song is stopped before the menu loads.
            if (input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out launcher) ||
                input.IsNewKeyPress(Keys.Escape, ControllingPlayer, out launcher))
            {
                AudioManager.StopSong();
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
            }
        }

        #endregion
    }
}
