/*
 * Makes deep copies of bitmaps, images, point and int arrays, and object lists, and each method
 * returns null for null input. Bitmaps are copied by redrawing them onto a new bitmap, arrays
 * element by element, and lists through a BinaryFormatter round trip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Global.SpecialClass
{
    [Serializable()]
    public class Cloner
    {
        /// <summary>
        /// Deep clone Bitmap.
        /// </summary>
        public static Bitmap Clone(Bitmap source)
        {
            if (source == null)
            {
                return null;
            }
            var width = source.Width;
            var height = source.Height;
            // The new bitmap uses the default 32bpp ARGB format whatever the source's format is;
            // drawing with an explicit width and height keeps the pixel size even when the source
            // resolution differs.
            var result = new Bitmap(width, height);
            var graphics = Graphics.FromImage(result);
            graphics.DrawImage(source, 0, 0, width, height);
            graphics.Dispose();

            return result;
        }

        /// <summary>
        /// Deep clone Image.
        /// </summary>
        public static Image Clone(Image source)
        {
            if (source == null)
            {
                return null;
            }
            // Converting to a Bitmap first lets the Bitmap overload do the copy, so the image is
            // copied twice.
            var bitmap = new Bitmap(source);
            return Clone(bitmap);
        }

        /// <summary>
        /// Deep clone Point[].
        /// </summary>
        public static Point[] Clone(Point[] source)
        {
            if (source == null)
            {
                return null;
            }
            var result = new Point[source.Length];
            for (var i = 0; i < result.Length; i++)
            {
                // Point is a value type, so copying each element is already a full copy.
                result[i] = new Point(source[i].X, source[i].Y);
            }

            return result;
        }

        /// <summary>
        /// Deep clone int[].
        /// </summary>
        public static int[] Clone(int[] source)
        {
            if (source == null)
            {
                return null;
            }
            var result = new int[source.Length];
            for (var i = 0; i < result.Length; i++)
            {
                result[i] = source[i];
            }

            return result;
        }

        /// <summary>
        /// Глубокая копия List
        /// </summary>
        public static List<object> Clone(List<object> source)
        {
            if (source == null)
            {
                return null;
            }
            // Every element must be serializable, or Serialize throws.
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, source);
            stream.Position = 0;
            return (List<object>)formatter.Deserialize(stream);
        }
    }
}
