/*
 * Each image property builds a new blank Bitmap on every read, 125 by 100 pixels, or 206 by 100
 * for LoadingImage, so each caller gets a fresh object.
 */
using System.Drawing;

namespace SupportLib.Properties
{
    internal static class Resources
    {
        internal static Bitmap Planet
        {
            get { return new Bitmap(125, 100); }
        }

        internal static Bitmap Gears
        {
            get { return new Bitmap(125, 100); }
        }

        internal static Bitmap ButtonOk_125
        {
            get { return new Bitmap(125, 100); }
        }

        internal static Bitmap LoadingImage
        {
            get { return new Bitmap(206, 100); }
        }
    }
}
