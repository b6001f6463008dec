/*
 * Checks how a level reads its map, keeps its tiles and camera inside the map, and scores orbs and
 * progress. Each test runs on the game thread through WithGame, which hands it a loader that
 * builds a Level from inline map text or, when that text is null, from the numbered level file in
 * the content. Update then advances a level on its own, without the rest of the game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Vision_Android;
using Game = Vision_Android.Game;
using Xunit;

namespace Vision.Tests
{
    /// <summary>
    /// The rules of a level that play rests on, through the real Level and its maps.
    /// </summary>
    public class LevelTests
    {
        /// <summary>
        /// The full game is started only for its graphics device, its services and its viewport;
        /// every Level a test loads shares the one ContentManager made here.
        /// </summary>
        private static void WithGame(Action<Func<string, int, Level>> test)
        {
            GameDriver.Run(() =>
            {
                GameDriver driver = GameDriver.Start(() => new Game(), new BackgroundScreen(), new MainMenuScreen());
                ContentManager content = new ContentManager(driver.Game.Services, "Content");

                test((map, index) =>
                {
                    // An inline map is ASCII text with one character per tile and rows split by
                    // newlines. The stream is disposed once the Level constructor returns, so the
                    // constructor has to read the whole map.
                    using (Stream stream = map == null ? TitleContainer.OpenStream(String.Format("Content/Levels/{0}.txt", index)) : new MemoryStream(Encoding.ASCII.GetBytes(map)))
                    {
                        return new Level(content, driver.Game.GraphicsDevice.Viewport, stream, index, "test");
                    }
                });
            });
        }

        /// <summary>
        /// Calls Level.Update directly with 1/60 s per frame and zero as the total game time. The
        /// loop runs while frame &lt; seconds × 60, so 40.5 s gives 2430 frames.
        /// </summary>
        private static void Update(Level level, double seconds)
        {
            TimeSpan elapsed = TimeSpan.FromSeconds(1 / 60.0);

            for (int frame = 0; frame < seconds * 60; frame++)
            {
                level.Update(new GameTime(TimeSpan.Zero, elapsed));
            }
        }

        [Fact]
        public void AMapWithUnevenLinesAnUnknownTileOrASecondStartIsRefused()
        {
            WithGame(load =>
            {
                Assert.Equal("The length of line 2 is different from all preceeding lines.",
                    Assert.Throws<Exception>(() => load("1S.2\n1..\n", 1)).Message);
                Assert.Equal("Unsupported tile type character 'x'.",
                    Assert.Throws<NotSupportedException>(() => load("1Sx2\n", 1)).Message);
                Assert.Equal("A level may only have one starting point.",
                    Assert.Throws<NotSupportedException>(() => load("1SS2\n", 1)).Message);
            });
        }

        [Fact]
        public void OutsideTheMapIsImpassableAndTheCameraNeverLeavesIt()
        {
            WithGame(load =>
            {
                Level level = load(null, 1);

                // One step past any edge of the map, including x = Width and y = Height, counts as
                // impassable.
                Assert.Equal(TileCollision.Passable, level.GetTileCollision(1, 1));
                Assert.Equal(TileCollision.Impassable, level.GetTileCollision(-1, 1));
                Assert.Equal(TileCollision.Impassable, level.GetTileCollision(level.Width, 1));
                Assert.Equal(TileCollision.Impassable, level.GetTileCollision(1, -1));
                Assert.Equal(TileCollision.Impassable, level.GetTileCollision(1, level.Height));

                // A far negative move stops the camera at the origin. A far positive one stops it
                // where a 480x800 view touches the map's right and bottom edges.
                level.Camera.Move(new Vector2(-1000, -1000));
                Assert.Equal(Vector2.Zero, level.Camera.Position);

                level.Camera.Move(new Vector2(100000, 100000));
                Assert.Equal(new Vector2(level.Width * Tile.Width - 480, level.Height * Tile.Height - 800), level.Camera.Position);
            });
        }

        [Fact]
        public void CollectionAndCompletionAreSharesAndTheBestIsKept()
        {
            WithGame(load =>
            {
                // A map without orbs counts as fully collected.
                Assert.Equal(100, load("1S..2\n", 1).CalculatePercentageCollected());

                // Twenty rows, so the player stays inside the map, and the orbs off its wall.
                Level level = load("1S......2\n" + String.Concat(Enumerable.Repeat("1.....+.2\n", 3)) + String.Concat(Enumerable.Repeat("1.......2\n", 16)), 1);
                // Orbs are marked through the private field, so the player never has to reach
                // them. With the map's three orbs, two marked give 2/3, which is expected as 67.
                List<Orb> orbs = (List<Orb>)GameDriver.Field(level, "mOrbs");
                orbs[0].Collected = true;
                orbs[1].Collected = true;
                Update(level, 40.5);
                level.CalculateLevelData();

                Assert.Equal(67, level.PercentCollected);
                Assert.Equal(50, level.PercentComplete);

                // After an orb is un-collected and the data recalculated, both shares keep their
                // earlier values, so the best result is kept rather than the current one.
                orbs[1].Collected = false;
                level.CalculateLevelData();

                Assert.Equal(67, level.PercentCollected);
                Assert.Equal(50, level.PercentComplete);
            });
        }
    }
}
