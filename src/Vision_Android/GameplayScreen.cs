/*
 * Runs one level chosen by index: it loads that level's data file and background, draws a 3x3 grid
 * of viewport-sized background tiles that scroll with the level, and drives the level's update,
 * save and pause flow. LoadContent captures the viewport, then LoadLevel calls LoadBackground and
 * builds the Level from the text file. Each frame, HandleInput turns touches into player input and
 * Back/Escape into a pause request. Update then either scrolls and advances the level or, while
 * paused, pushes a PauseScreen. Game.IsPaused is the state passed between these two steps, and
 * mHasBeenSaved/mSavedAttempts carry attempt counts across finishes.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Vision_Android
{
	internal class GameplayScreen : GameScreen
	{
		/// <summary>
		/// Created once in LoadContent and handed to Level through the Content property, so
		/// UnloadContent releases the level's assets as well as the backgrounds.
		/// </summary>
		ContentManager mContent;
		SpriteBatch mSpriteBatch;
		Texture2D mBackgroundTexture;
		/// <summary>
		/// Drawn once over the whole screen, above the tiles and below the level.
		/// </summary>
		Texture2D mBackgroundShadowTexture;
		
		/// <summary>
		/// Nine tiles of the same texture form a 3x3 grid centred on the screen, so a neighbour is
		/// always ready to slide in from any side while scrolling.
		/// </summary>
		Rectangle mMiddleBackground;
		Rectangle mMiddleBelowBackground;
		Rectangle mMiddleUpperBackground;
		Rectangle mRightSideMiddleBackground;
		Rectangle mRightSideLowerBackground;
		Rectangle mRightSideUpperBackground;
		Rectangle mLeftSideMiddleBackground;
		Rectangle mLeftSideLowerBackground;
		Rectangle mLeftSideUpperBackground;
		/// <summary>
		/// Captured once in LoadContent; every tile size and wrap threshold is measured against it.
		/// </summary>
		Viewport mViewport;

		Level mLevel;
		/// <summary>
		/// Chooses both the level file Content/Levels/{index}.txt and the texture
		/// Backgrounds/level_{index}.
		/// </summary>
		int mLevelIndex;
		/// <summary>
		/// Latch that lets only the first frame of a touch reach the player; it clears once no
		/// touches remain.
		/// </summary>
		bool mHasBeenTouched;

		/// <summary>
		/// Set after the first save of a finished level; later saves and the pause screen then
		/// subtract mSavedAttempts.
		/// </summary>
		bool mHasBeenSaved;

		/// <summary>
		/// Attempts already written by earlier saves, used to save only the new attempts next time.
		/// </summary>
		int mSavedAttempts;

		Rectangle mScreenSize;

		public ContentManager Content
		{
			get{ return mContent; }
		}

		public Level Level
		{
			get{ return mLevel; }
		}

		/// <summary>
		/// Public setters let other code reset or change the save bookkeeping.
		/// </summary>
		public bool HasBeenSaved
		{
			get{ return mHasBeenSaved; }
			set{ mHasBeenSaved = value; }
		}

		public int SavedAttempts
		{
			get{ return mSavedAttempts; }
			set{ mSavedAttempts = value; }
		}

		/// <summary>
		/// Only records settings here; nothing is loaded until LoadContent runs.
		/// </summary>
		public GameplayScreen (int levelIndex)
		{
			mLevelIndex = levelIndex;
			this.TransitionOnTime = TimeSpan.FromSeconds (1.0);
			this.TransitionOffTime = TimeSpan.FromSeconds (0.3);
			// Clears the pause flag that HandleInput sets, so a new level starts running.
			Game.IsPaused = false;
			mHasBeenTouched = false;
			mHasBeenSaved = false;
			mSavedAttempts = 0;

		}

		public override void LoadContent ()
		{
			// Reuses an existing manager on a second call, so the content root is set up only
			// once.
			if (mContent == null) {
				mContent = new ContentManager (ScreenManager.Game.Services, "Content");
			}
			
			mSpriteBatch = new SpriteBatch (ScreenManager.GraphicsDevice);

			mViewport = ScreenManager.GraphicsDevice.Viewport;

			mScreenSize = new Rectangle (0, 0, mViewport.Width, mViewport.Height);

			LoadLevel ();
		}

		void LoadLevel ()
		{
			// On a reload, everything loaded through mContent is released before the background
			// and level are loaded again.
			if (mLevel != null) {
				UnloadContent ();
			}
			
			LoadBackground ();

			string levelPath = string.Format ("Content/Levels/{0}.txt", mLevelIndex);
			// The stream is only needed while Level parses it and is closed right after
			// construction.
			using (Stream stream = TitleContainer.OpenStream(levelPath)) {
				mLevel = new Level (Content, mViewport, stream, mLevelIndex, levelPath);
			}
		}

		void LoadBackground ()
		{
			mBackgroundTexture = mContent.Load<Texture2D> (string.Format("Backgrounds/level_{0}", mLevelIndex));

			mBackgroundShadowTexture = mContent.Load<Texture2D> ("Backgrounds/level_shadow");

			// Tiles sit at offsets of -1, 0 and +1 viewport sizes; with an 800x480 viewport the
			// upper-left tile starts at (-800, -480).
			mMiddleBackground = new Rectangle (0, 0, mViewport.Width, mViewport.Height);

			mMiddleBelowBackground = new Rectangle (0, mViewport.Height, mViewport.Width, mViewport.Height);

			mMiddleUpperBackground = new Rectangle (0, -mViewport.Height, mViewport.Width, mViewport.Height);

			mRightSideMiddleBackground = new Rectangle (mViewport.Width, 0, mViewport.Width, mViewport.Height);

			mRightSideLowerBackground = new Rectangle (mViewport.Width, mViewport.Height, mViewport.Width, mViewport.Height);

			mRightSideUpperBackground = new Rectangle (mViewport.Width, -mViewport.Height, mViewport.Width, mViewport.Height);

			mLeftSideMiddleBackground = new Rectangle (-mViewport.Width, 0, mViewport.Width, mViewport.Height);

			mLeftSideLowerBackground = new Rectangle (-mViewport.Width, mViewport.Height, mViewport.Width, mViewport.Height);

			mLeftSideUpperBackground = new Rectangle (-mViewport.Width, -mViewport.Height, mViewport.Width, mViewport.Height);
		}

		/// <summary>
		/// Unloads every asset loaded through mContent, including those Level loaded with it.
		/// </summary>
		public override void UnloadContent ()
		{
			mContent.Unload ();
		}

		/// <summary>
		/// Background tiles and shadow share one Begin/End batch; mLevel.Draw is called after End
		/// with the same SpriteBatch.
		/// </summary>
		public override void Draw (GameTime gameTime)
		{
			mSpriteBatch.Begin ();

			mSpriteBatch.Draw (mBackgroundTexture, mMiddleBackground, Color.White);

			mSpriteBatch.Draw (mBackgroundTexture, mMiddleBelowBackground, Color.White);

			mSpriteBatch.Draw (mBackgroundTexture, mMiddleUpperBackground, Color.White);

			mSpriteBatch.Draw (mBackgroundTexture, mRightSideMiddleBackground, Color.White);

			mSpriteBatch.Draw (mBackgroundTexture, mRightSideLowerBackground, Color.White);

			mSpriteBatch.Draw (mBackgroundTexture, mRightSideUpperBackground, Color.White);

			mSpriteBatch.Draw (mBackgroundTexture, mLeftSideMiddleBackground, Color.White);

			mSpriteBatch.Draw (mBackgroundTexture, mLeftSideLowerBackground, Color.White);

			mSpriteBatch.Draw (mBackgroundTexture, mLeftSideUpperBackground, Color.White);

			// Each colour channel is set from TransitionAlpha, so the shadow's shade follows the
			// screen transition.
			mSpriteBatch.Draw (mBackgroundShadowTexture, mScreenSize, new Color (TransitionAlpha, TransitionAlpha, TransitionAlpha));

			mSpriteBatch.End ();

			mLevel.Draw (gameTime, mSpriteBatch);
			
			// While the screen is transitioning, the whole back buffer is faded by 1 -
			// TransitionAlpha.
			if (TransitionPosition > 0){
				ScreenManager.FadeBackBufferToBlack (1.0f - TransitionAlpha);
			}
		}

		public override void Update (GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			// Runs first so the transition state and IsActive are current before the checks below.
			base.Update (gameTime, otherScreenHasFocus, coveredByOtherScreen);

			if (IsActive) {
				if (!Game.IsPaused) {

					// The background stays still while the player is dead or approaching a corner;
					// the level itself keeps updating.
					if (mLevel.Player.IsAlive && !mLevel.Player.IsApproachingCorner) {
						ScrollBackground ();
					}

					mLevel.Update (gameTime);

					// Only attempts added since the last save are written. Example: the first
					// finish saves Attempts = 3 and stores 3; if LevelData.Attempts later reads 5,
					// the save holds 2 and mSavedAttempts becomes 5.
					if (mLevel.LevelFinished) {

						if (mHasBeenSaved) {
							
							LevelData levelData = mLevel.LevelData;
							levelData.Attempts = levelData.Attempts - mSavedAttempts;
							DataManager.SaveData (levelData);
							mSavedAttempts += levelData.Attempts;

						} else {
							DataManager.SaveData (mLevel.LevelData);
							mHasBeenSaved = true;
							mSavedAttempts = mLevel.Attempts;
						}
						
						// Replaces gameplay with a background and a completion screen showing the
						// collected percentage.
						LoadingScreen.Load (ScreenManager, true, null, new BackgroundScreen (), new LevelCompletedScreen (mLevelIndex, mLevel.PercentCollected));
					} 

				} else { 

					// While paused, menu content is loaded and a PauseScreen is added with the
					// same attempt adjustment used for saving.
					MenuItem.LoadContent (mContent);

					if (mHasBeenSaved) {
						
						LevelData levelData = mLevel.LevelData;
						levelData.Attempts = levelData.Attempts - mSavedAttempts;
						ScreenManager.AddScreen (new PauseScreen (levelData), null);
						
					} else {
						ScreenManager.AddScreen (new PauseScreen (mLevel.LevelData), null);
					}
				}
			}
		}

		/// <summary>
		/// Moves all nine tiles by BackgroundSpeed on one axis; any tile fully off screen on the
		/// trailing side is placed one viewport size past the leading tile of its row or column.
		/// The checks run in order and use positions already changed this frame.
		/// </summary>
		void ScrollBackground ()
		{
			// Down moves tiles up. With height 800 and speed 10, the upper tile goes from -800 to
			// -810, so -810 + 800 <= 0 and it is moved to below.Y + 800 = 790 + 800 = 1590.
			if (mLevel.ScrollDirection == ScrollDirection.Down) {
				
				mMiddleBackground.Y -= mLevel.BackgroundSpeed;
				mMiddleBelowBackground.Y -= mLevel.BackgroundSpeed;
				mMiddleUpperBackground.Y -= mLevel.BackgroundSpeed;
				mRightSideLowerBackground.Y -= mLevel.BackgroundSpeed;
				mRightSideMiddleBackground.Y -= mLevel.BackgroundSpeed;
				mRightSideUpperBackground.Y -= mLevel.BackgroundSpeed;
				mLeftSideMiddleBackground.Y -= mLevel.BackgroundSpeed;
				mLeftSideLowerBackground.Y -= mLevel.BackgroundSpeed;
				mLeftSideUpperBackground.Y -= mLevel.BackgroundSpeed;

				// A tile wraps only once its bottom edge reaches the top of the screen.
				if (mMiddleBackground.Y + mViewport.Height <= 0) {
					mMiddleBackground.Y = mMiddleUpperBackground.Y + mViewport.Height;
				}

				if (mMiddleBelowBackground.Y + mViewport.Height <= 0) {
					mMiddleBelowBackground.Y = mMiddleBackground.Y + mViewport.Height; 
				}

				if (mMiddleUpperBackground.Y + mViewport.Height <= 0) {
					mMiddleUpperBackground.Y = mMiddleBelowBackground.Y + mViewport.Height;
				}

				if (mRightSideMiddleBackground.Y + mViewport.Height <= 0) {
					mRightSideMiddleBackground.Y = mRightSideUpperBackground.Y + mViewport.Height; 
				}

				if (mRightSideLowerBackground.Y + mViewport.Height <= 0) {
					mRightSideLowerBackground.Y = mRightSideMiddleBackground.Y + mViewport.Height;
				}

				if (mRightSideUpperBackground.Y + mViewport.Height <= 0) {
					mRightSideUpperBackground.Y = mMiddleBelowBackground.Y + mViewport.Height;
				}

				if (mLeftSideMiddleBackground.Y + mViewport.Height <= 0) {
					mLeftSideMiddleBackground.Y = mLeftSideUpperBackground.Y + mViewport.Height;
				}

				if (mLeftSideLowerBackground.Y + mViewport.Height <= 0) {
					mLeftSideLowerBackground.Y = mLeftSideMiddleBackground.Y + mViewport.Height;
				}

				if (mLeftSideUpperBackground.Y + mViewport.Height <= 0) {
					mLeftSideUpperBackground.Y = mLeftSideLowerBackground.Y + mViewport.Height;
					return;
				}

			} else if (mLevel.ScrollDirection == ScrollDirection.Up) {

				// Up moves tiles down; a tile whose top reaches the bottom edge is put one height
				// above the top tile in its column.
				mMiddleBackground.Y += mLevel.BackgroundSpeed;
				mMiddleBelowBackground.Y += mLevel.BackgroundSpeed;
				mMiddleUpperBackground.Y += mLevel.BackgroundSpeed;
				mRightSideLowerBackground.Y += mLevel.BackgroundSpeed;
				mRightSideMiddleBackground.Y += mLevel.BackgroundSpeed;
				mRightSideUpperBackground.Y += mLevel.BackgroundSpeed;
				mLeftSideMiddleBackground.Y += mLevel.BackgroundSpeed;
				mLeftSideLowerBackground.Y += mLevel.BackgroundSpeed;
				mLeftSideUpperBackground.Y += mLevel.BackgroundSpeed;
				
				if (mMiddleBackground.Y >= mViewport.Height) {
					mMiddleBackground.Y = mMiddleBelowBackground.Y - mViewport.Height;
				}

				if (mMiddleBelowBackground.Y >= mViewport.Height) {
					mMiddleBelowBackground.Y = mMiddleUpperBackground.Y - mViewport.Height; 
				}

				if (mMiddleUpperBackground.Y >= mViewport.Height) {
					mMiddleUpperBackground.Y = mMiddleBackground.Y - mViewport.Height;
				}

				if (mRightSideMiddleBackground.Y >= mViewport.Height) {
					mRightSideMiddleBackground.Y = mRightSideLowerBackground.Y - mViewport.Height; 
				}

				if (mRightSideLowerBackground.Y >= mViewport.Height) {
					mRightSideLowerBackground.Y = mRightSideUpperBackground.Y - mViewport.Height;
				}

				if (mRightSideUpperBackground.Y >= mViewport.Height) {
					mRightSideUpperBackground.Y = mRightSideMiddleBackground.Y - mViewport.Height;
				}

				if (mLeftSideMiddleBackground.Y >= mViewport.Height) {
					mLeftSideMiddleBackground.Y = mLeftSideLowerBackground.Y - mViewport.Height;
				}

				if (mLeftSideLowerBackground.Y >= mViewport.Height) {
					mLeftSideLowerBackground.Y = mLeftSideUpperBackground.Y - mViewport.Height;
				}

				if (mLeftSideUpperBackground.Y >= mViewport.Height) {
					mLeftSideUpperBackground.Y = mLeftSideMiddleBackground.Y - mViewport.Height;
					return;
				}

			} else if (mLevel.ScrollDirection == ScrollDirection.Right) {

				// Right moves tiles left; a tile whose right edge reaches X = 0 is put one width
				// past the rightmost tile in its row.
				mMiddleBackground.X -= mLevel.BackgroundSpeed;
				mMiddleBelowBackground.X -= mLevel.BackgroundSpeed;
				mMiddleUpperBackground.X -= mLevel.BackgroundSpeed;
				mRightSideLowerBackground.X -= mLevel.BackgroundSpeed;
				mRightSideMiddleBackground.X -= mLevel.BackgroundSpeed;
				mRightSideUpperBackground.X -= mLevel.BackgroundSpeed;
				mLeftSideMiddleBackground.X -= mLevel.BackgroundSpeed;
				mLeftSideLowerBackground.X -= mLevel.BackgroundSpeed;
				mLeftSideUpperBackground.X -= mLevel.BackgroundSpeed;
				
				if (mMiddleBackground.X + mViewport.Width <= 0) {
					mMiddleBackground.X = mLeftSideMiddleBackground.X + mViewport.Width; 
				}

				if (mMiddleBelowBackground.X + mViewport.Width <= 0) {
					mMiddleBelowBackground.X = mLeftSideLowerBackground.X + mViewport.Width;
				}

				if (mMiddleUpperBackground.X + mViewport.Width <= 0) {
					mMiddleUpperBackground.X = mLeftSideUpperBackground.X + mViewport.Width;
				}

				if (mRightSideMiddleBackground.X + mViewport.Width <= 0) {
					mRightSideMiddleBackground.X = mMiddleBackground.X + mViewport.Width; 
				}

				if (mRightSideLowerBackground.X + mViewport.Width <= 0) {
					mRightSideLowerBackground.X = mMiddleBelowBackground.X + mViewport.Width; 
				}

				if (mRightSideUpperBackground.X + mViewport.Width <= 0) {
					mRightSideUpperBackground.X = mMiddleUpperBackground.X + mViewport.Width;
				}

				if (mLeftSideMiddleBackground.X + mViewport.Width <= 0) {
					mLeftSideMiddleBackground.X = mRightSideMiddleBackground.X + mViewport.Width;
				}

				if (mLeftSideLowerBackground.X + mViewport.Width <= 0) {
					mLeftSideLowerBackground.X = mRightSideLowerBackground.X + mViewport.Width;
				}

				if (mLeftSideUpperBackground.X + mViewport.Width <= 0) {
					mLeftSideUpperBackground.X = mRightSideUpperBackground.X + mViewport.Width;
					return;
				}

			} else if (mLevel.ScrollDirection == ScrollDirection.Left) {

				// Left moves tiles right; a tile whose left edge reaches the screen width is put
				// one width before the leftmost tile in its row.
				mMiddleBackground.X += mLevel.BackgroundSpeed;
				mMiddleBelowBackground.X += mLevel.BackgroundSpeed;
				mMiddleUpperBackground.X += mLevel.BackgroundSpeed;
				mRightSideLowerBackground.X += mLevel.BackgroundSpeed;
				mRightSideMiddleBackground.X += mLevel.BackgroundSpeed;
				mRightSideUpperBackground.X += mLevel.BackgroundSpeed;
				mLeftSideMiddleBackground.X += mLevel.BackgroundSpeed;
				mLeftSideLowerBackground.X += mLevel.BackgroundSpeed;
				mLeftSideUpperBackground.X += mLevel.BackgroundSpeed;

				if (mMiddleBackground.X >= mViewport.Width) {
					mMiddleBackground.X = mRightSideMiddleBackground.X - mViewport.Width; 
				}

				if (mMiddleBelowBackground.X >= mViewport.Width) {
					mMiddleBelowBackground.X = mRightSideLowerBackground.X - mViewport.Width;
				}

				if (mMiddleUpperBackground.X >= mViewport.Width) {
					mMiddleUpperBackground.X = mRightSideUpperBackground.X - mViewport.Width;
				}

				if (mRightSideMiddleBackground.X >= mViewport.Width) {
					mRightSideMiddleBackground.X = mLeftSideMiddleBackground.X - mViewport.Width; 
				}

				if (mRightSideLowerBackground.X >= mViewport.Width) {
					mRightSideLowerBackground.X = mLeftSideLowerBackground.X - mViewport.Width; 
				}

				if (mRightSideUpperBackground.X >= mViewport.Width) {
					mRightSideUpperBackground.X = mLeftSideUpperBackground.X - mViewport.Width;
				}

				if (mLeftSideMiddleBackground.X >= mViewport.Width) {
					mLeftSideMiddleBackground.X = mMiddleBackground.X - mViewport.Width;
				}

				if (mLeftSideLowerBackground.X >= mViewport.Width) {
					mLeftSideLowerBackground.X = mMiddleBelowBackground.X - mViewport.Width;
				}

				if (mLeftSideUpperBackground.X >= mViewport.Width) {
					mLeftSideUpperBackground.X = mMiddleUpperBackground.X - mViewport.Width;
				}
			}
		}

		/// <summary>
		/// Input handling only raises a pause request; the pause screen itself is added in the next
		/// Update.
		/// </summary>
		public override void HandleInput (InputState input)
		{
			if (input == null) {
				throw new ArgumentNullException ("input");
			}

			// Touches are ignored while the player is dead, and in that case the latch is not set
			// either.
			if (!mHasBeenTouched) {
				if (input.TouchState.Count >= 1 && mLevel.Player.IsAlive) {	
					mLevel.Player.HandleInput ();
					mHasBeenTouched = true;
				}
			} else {
				if (input.TouchState.Count == 0) {
					mHasBeenTouched = false;
				}
			}

			PlayerIndex controllingPlayer;

			// Either the gamepad Back button or the Escape key pauses.
			if (input.IsNewButtonPress (Buttons.Back, ControllingPlayer, out controllingPlayer) ||
				input.IsNewKeyPress (Keys.Escape, ControllingPlayer, out controllingPlayer)) {
				AudioManager.PauseSong ();
				// Level data is computed before the pause flag is set, so Update reads fresh
				// values when it builds the PauseScreen.
				mLevel.CalculateLevelData ();
				Game.IsPaused = true;
			}
		}
	}
}
