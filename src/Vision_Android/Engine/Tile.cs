using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Vision_Android
{
    /// <summary>
    /// How a tile of the map acts when the player touches it.
    /// </summary>
    enum TileCollision
    {
        Passable,
        Impassable,
        Platform,
        Obstacle,
        ChangeDirectionLeft,
        ChangeDirectionRight,
        Edge,
        SpeedBoost,
        Exit,
        Jump,
        TopLeftRamp,
        TopRightRamp,
        BottomLeftRamp,
        BottomRightRamp,
    }

    /// <summary>
    /// The side of the player that touches its surface.
    /// </summary>
    enum ContactSurface
    {
        Top,
        Bottom,
        Left,
        Right,
    }

    /// <summary>
    /// The way the camera moves through the level.
    /// </summary>
    enum ScrollDirection
    {
        Up,
        Down,
        Left,
        Right,
    }

    /// <summary>
    /// One cell of the level map: its texture, none for a blank cell, and its collision. Every
    /// tile has the same size, which the level sets from the display.
    /// </summary>
    struct Tile
    {
        public static int Width;
        public static int Height;
        public static Vector2 Size;

        public Texture2D Texture;
        public TileCollision Collision;

        public Tile(Texture2D texture, TileCollision collision)
        {
            Texture = texture;
            Collision = collision;
        }
    }
}
