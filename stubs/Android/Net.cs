// Stand-in for the phone's address type.
namespace Android.Net
{
    class Uri
    {
        private string mUriString;

        private Uri(string uriString)
        {
            mUriString = uriString;
        }

        public static Uri Parse(string uriString)
        {
            // Keeps a null string, unlike Android's Uri.parse, which throws on null.
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return mUriString;
        }
    }
}
