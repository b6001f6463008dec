namespace Vision_Android
{
    /// <summary>
    /// Size of the back buffer and its ratio to the 480x800 base image the art is made for.
    /// </summary>
    static class DisplayUtils
    {
        public static int DisplayWidth { get; set; }

        public static int DisplayHeight { get; set; }

        public static float HorizontalResolutionDifferential
        {
            get { return DisplayWidth / 480f; }
        }

        public static float VerticalResolutionDifferential
        {
            get { return DisplayHeight / 800f; }
        }
    }
}
