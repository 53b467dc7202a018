/*
 * Fixed resources: a GUID string and two blank 16×16 bitmaps. Each read of ok or cancel creates a
 * new Bitmap, and the caller owns it.
 */
using System.Drawing;

namespace Global.Properties
{
    internal static class Resources
    {
        internal static string hddguid
        {
            get { return "5c1f0a3e-8d27-4b6a-9e41-2f7d3b8c6a10"; }
        }

        internal static Bitmap ok
        {
            get { return new Bitmap(16, 16); }
        }

        internal static Bitmap cancel
        {
            get { return new Bitmap(16, 16); }
        }
    }
}
