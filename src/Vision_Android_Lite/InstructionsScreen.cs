/*
 * Shows five instruction images one page at a time: tapping the right or left button steps forward
 * or back, and Back or Escape closes the screen. LoadContent must run before Draw, because it
 * creates the sprite batch, viewport, scaled title font, button rectangles and image list that
 * Draw reads. HandleInput moves the page index, updates the button visibility flags and marks the
 * tapped button as pressed. Update counts frames while a button is pressed, and Draw shows the
 * pressed texture until that count passes 2, then clears it. Each page is fitted into a 480 by 800
 * proportioned area centered in the viewport.
 */
namespace Vision_Android_Lite
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using System;
    using System.Collections.Generic;
    using Vision_Android;
    
    /// <summary>
    /// The InstructionsScreen class.
    /// </summary>
    class InstructionsScreen : GameScreen
    {
        #region Private Constants
        const int mNumberOfImages = 5;
        #endregion

        #region Private Variables
        ContentManager mContent;
        public Viewport mViewport;
        SpriteBatch mSpriteBatch;

        /// <summary>
        /// Y position of the title's center in pixels: 50 scaled by the vertical differential below
        /// 1.5, otherwise a fixed 80.
        /// </summary>
        int mTitlePadding;

        string mTitleString;
        SpriteFont mTitleFont;
        Vector2 mTitlePosition;
        Vector2 mTitleOrigin;

        Rectangle mNextButton;
        Texture2D mNextButtonImage;
        Texture2D mNextButtonActiveImage;

        Rectangle mPrevButton;
        Texture2D mPrevButtonImage;
        Texture2D mPrevButtonActiveImage;

        List<Texture2D> mImageTextures;
        /// <summary>
        /// Zero-based index into mImageTextures; HandleInput keeps it within 0 to 4, matching the
        /// five images that LoadInstructions adds.
        /// </summary>
        int mInstructionsImageNumber;

        /// <summary>
        /// Latch so that a finger held down turns only one page; it is cleared only when no touches
        /// are reported.
        /// </summary>
        bool mIsTouched;
        /// <summary>
        /// Both display flags also gate HandleInput, so a hidden button cannot be tapped even
        /// though its rectangle still exists.
        /// </summary>
        bool mDisplayPrevButton;
        bool mDisplayNextButton;
        bool mNextButtonIsActive;
        bool mPrevButtonIsActive;

        /// <summary>
        /// Updates counted since the last press; one counter is shared by both buttons, so
        /// whichever button clears first resets it for the other.
        /// </summary>
        int mActiveButtonTimer;
        #endregion

        #region Public Properties
        public ContentManager Content
        {
            get { return mContent; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// A screen that displays some instructions (images and text).
        /// </summary>
        public InstructionsScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.8);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            mTitleString = "INSTRUCTIONS";
            // Starts on the first page, so only the next button is visible.
            mInstructionsImageNumber = 0;
            mNextButtonIsActive = false;
            mPrevButtonIsActive = false;
            mDisplayNextButton = true;
            mDisplayPrevButton = false;
            mActiveButtonTimer = 0;
        }

        /// <summary>
        /// Load graphics content for the screen
        /// </summary>
        public override void LoadContent()
        {
            // The content manager is created once and reused if LoadContent runs again.
            if (mContent == null)
            {
                mContent = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            mSpriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);
            mViewport = ScreenManager.GraphicsDevice.Viewport;

            LoadFont();
            LoadButtons();
            LoadInstructions();
        }

        /// <summary>
        /// Loads the font based on the resolution scale.
        /// </summary>
        private void LoadFont()
        {
            // For example, a differential of 1.2 loads the smaller font and gives
            // Convert.ToInt32(60f) = 60 px of padding; 1.5 or more switches to the larger font.
            if (DisplayUtils.VerticalResolutionDifferential < 1.5)
            {
                mTitleFont = mContent.Load<SpriteFont>("Fonts/futura_18");
                mTitlePadding = Convert.ToInt32(50f * DisplayUtils.VerticalResolutionDifferential);
            }
            else
            {
                mTitleFont = mContent.Load<SpriteFont>("Fonts/futura_28");
                mTitlePadding = 80;
            }

            // The origin is half the measured string, so mTitlePosition marks the title's center,
            // which sits at half the viewport width.
            mTitleOrigin = mTitleFont.MeasureString(mTitleString) / 2;
            mTitlePosition = new Vector2(mViewport.Width / 2, mTitlePadding);
        }

        /// <summary>
        /// Loads the button textures and sets their positions based on the
        /// resolution scale.
        /// </summary>
        private void LoadButtons()
        {
            // Square button edge, for example 64 * 1.5 = 96 px.
            int buttonSize = Convert.ToInt32(64f * DisplayUtils.HorizontalResolutionDifferential);

            // The next button is flush with the right edge and the previous button with the left
            // edge. Both tops sit at height / 1.9, just above the middle; for example 1280 / 1.9 =
            // 673.68 becomes 673.
            mNextButton = new Rectangle(mViewport.Width - buttonSize, (int)(mViewport.Height / 1.9), buttonSize, buttonSize);
            mPrevButton = new Rectangle(0, (int)(mViewport.Height / 1.9), buttonSize, buttonSize);

            mNextButtonImage = mContent.Load<Texture2D>("Overlays/next_btn");
            mNextButtonActiveImage = mContent.Load<Texture2D>("Overlays/next_btn_active");
            mPrevButtonImage = mContent.Load<Texture2D>("Overlays/prev_btn");
            mPrevButtonActiveImage = mContent.Load<Texture2D>("Overlays/prev_btn_active");
        }

        /// <summary>
        /// Loads the instructions images.
        /// </summary>
        private void LoadInstructions()
        {
            mImageTextures = new List<Texture2D>();
            // Insertion order is page order: instructions_image_1 is page 0 and image_5 is page 4.
            mImageTextures.Add(mContent.Load<Texture2D>("Overlays/instructions_image_1"));
            mImageTextures.Add(mContent.Load<Texture2D>("Overlays/instructions_image_2"));
            mImageTextures.Add(mContent.Load<Texture2D>("Overlays/instructions_image_3"));
            mImageTextures.Add(mContent.Load<Texture2D>("Overlays/instructions_image_4"));
            mImageTextures.Add(mContent.Load<Texture2D>("Overlays/instructions_image_5"));
        }

        /// <summary>
        /// Draws the screen on the screen manager.
        /// </summary>
        /// <param name="gameTime">A snapshot of the Game timing values for this method to use.</param>
        public override void Draw(GameTime gameTime)
        {
            Rectangle instructionsSpaceBounds;
            int instructionsSpaceX, instructionsSpaceY;

            // Set up the 3:5 area available for displaying the instructions
            // images.
            if (DisplayUtils.VerticalResolutionDifferential < DisplayUtils.HorizontalResolutionDifferential)
            {
                // When the vertical scale is the smaller one, height is the limit. The area spans
                // the full height and is 480 times that scale wide, centered horizontally. With a
                // vertical scale of 1.5 and width 1080, it is 720 wide at x = 180.
                instructionsSpaceX = (mViewport.Width - Convert.ToInt32(480f * DisplayUtils.VerticalResolutionDifferential)) / 2;
                instructionsSpaceBounds = new Rectangle(instructionsSpaceX,
                                                        0,
                                                        Convert.ToInt32(480f * DisplayUtils.VerticalResolutionDifferential),
                                                        mViewport.Height);
            }
            else
            {
                // Otherwise width is the limit. The area spans the full width and is 800 times the
                // horizontal scale tall, centered vertically. With a scale of 1.5 and height 1920,
                // it is 1200 tall at y = 360.
                instructionsSpaceY = (mViewport.Height - Convert.ToInt32(800f * DisplayUtils.HorizontalResolutionDifferential)) / 2;
                instructionsSpaceBounds = new Rectangle(0,
                                                        instructionsSpaceY,
                                                        mViewport.Width,
                                                        Convert.ToInt32(800f * DisplayUtils.HorizontalResolutionDifferential));
            }

            mSpriteBatch.Begin();

            // Drawn first, so the buttons and the title stay on top of the instructions image.
            mSpriteBatch.Draw(mImageTextures[mInstructionsImageNumber], instructionsSpaceBounds, Color.White);

            // While a button is pressed, its pressed texture is drawn whatever the display flags
            // say. After a tap that reaches the last page, the next button therefore stays visible
            // until the counter clears it.
            if (!mNextButtonIsActive)
            {
                if (mDisplayNextButton)
                {
                    mSpriteBatch.Draw(mNextButtonImage, mNextButton, Color.White);
                }
            }
            else
            {
                mSpriteBatch.Draw(mNextButtonActiveImage, mNextButton, Color.White);

                // The flag is cleared here in Draw, not in Update, once more than 2 updates have
                // been counted since the press.
                if (mActiveButtonTimer > 2)
                {
                    mNextButtonIsActive = false;
                    mActiveButtonTimer = 0;
                }
            }

            if (!mPrevButtonIsActive)
            {
                if (mDisplayPrevButton)
                {
                    mSpriteBatch.Draw(mPrevButtonImage, mPrevButton, Color.White);
                }
            }
            else
            {
                mSpriteBatch.Draw(mPrevButtonActiveImage, mPrevButton, Color.White);

                // If both buttons are pressed together and next clears first, the counter is back
                // at 0 here. The previous button then stays pressed for about three more updates.
                if (mActiveButtonTimer > 2)
                {
                    mPrevButtonIsActive = false;
                    mActiveButtonTimer = 0;
                }
            }

            float titleScale = 1.85f;

            // Shrinks the title when (text width + 120) * 1.85 would reach the viewport width. For
            // example, text 300 gives 420 * 1.85 = 777 against width 720. The scale becomes 1.85 *
            // 720 / 777 ≈ 1.714, so 420 * 1.714 ≈ 720 exactly fills the width.
            if ((mTitleFont.MeasureString(mTitleString).X + 120f) * titleScale >= mViewport.Width)
            {
                titleScale *= mViewport.Width / ((mTitleFont.MeasureString(mTitleString).X + 120f) * titleScale);
            }

            mSpriteBatch.DrawString(mTitleFont, mTitleString, mTitlePosition, Color.White, 0f, mTitleOrigin, titleScale, SpriteEffects.None, 0);
            mSpriteBatch.End();
        }

        /// <summary>
        /// Updates the screen manager.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="otherScreenHasFocus">If another screen has focus.</param>
        /// <param name="coveredByOtherScreen">If covered by another screen.</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Counting only while the screen is active means a pressed button stays drawn as
            // pressed while another screen covers this one.
            if (IsActive)
            {
                // Update active button timer.
                if (mNextButtonIsActive || mPrevButtonIsActive)
                {
                    mActiveButtonTimer++;
                }
            }
        }

        /// <summary>
        /// Take input from the user to determine whether to go to the next
        /// instructions image, go back to the previous image or exit the screen.
        /// </summary>
        /// <param name="input">The input from the active player.</param>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Handle touch.
            if (input.TouchState.Count == 1 && !mIsTouched)
            {
                // Set before hit testing, so a tap that misses both buttons also uses up the touch
                // until every finger lifts. With two or more touches neither branch runs, and the
                // latch keeps its value.
                mIsTouched = true;
                Vector2 touchPosition = input.TouchState[0].Position;

                // 4 is the last page index, so next cannot move past the fifth image.
                if (mNextButton.Contains(touchPosition) && mInstructionsImageNumber < 4 && mDisplayNextButton)
                {
                    // Play the menu pressed sound.
                    AudioManager.PlaySound("menu_select", false, 0.8f);

                    mNextButtonIsActive = true;
                    mInstructionsImageNumber++;
                    mActiveButtonTimer = 0;
                    mDisplayPrevButton = true;

                    // Hides next on the last page and shows it on every other page.
                    if (mInstructionsImageNumber == 4)
                    {
                        mDisplayNextButton = false;
                    }
                    else
                    {
                        mDisplayNextButton = true;
                    }
                }
                else if (mPrevButton.Contains(touchPosition) && mInstructionsImageNumber > 0 && mDisplayPrevButton)
                {
                    // Play the menu pressed sound.
                    AudioManager.PlaySound("menu_select", false, 0.8f);

                    mPrevButtonIsActive = true;
                    // Going back always leaves a later page, so next is shown again; previous is
                    // hidden only on page 0.
                    mInstructionsImageNumber--;
                    mActiveButtonTimer = 0;
                    mDisplayNextButton = true;

                    if (mInstructionsImageNumber == 0)
                    {
                        mDisplayPrevButton = false;
                    }
                    else
                    {
                        mDisplayPrevButton = true;
                    }
                }
            }
            else if (input.TouchState.Count == 0)
            {
                mIsTouched = false;
            }


            // Exit the instructions screen if Back is pressed.
            if (input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex) ||
                input.IsNewKeyPress(Keys.Escape, ControllingPlayer, out playerIndex))
            {
                // Shows the ad banner and removes only this screen, returning to whatever screen
                // lies beneath it.
                AdManager.DisplayAdView();
                ScreenManager.RemoveScreen(this);
            }
        }
        #endregion
    }
}
