namespace Global.ZenvalorExtensions
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web.UI;
    using System.Windows.Forms;

    /// <summary>
    /// The global extensions.
    /// </summary>
    public static class GlobalExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Randomly arranges elements in an IEnumerable
        /// </summary>
        /// <typeparam name="T">Type of elements of source</typeparam>
        /// <param name="source">source collection</param>
        /// <returns>return IEnumerable with items in random arrangement</returns>
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
        {
            // Seeds a local Random from the shared generator, so calls made close together do not
            // get equal time-based seeds.
            Random rand = new Random(Variables.MainRandom.GetNext(int.MaxValue));
            // Sorts by random keys; equal keys keep their source order. The result is
            // materialized, so the keys are drawn once, at the time of the call.
            return source.Select(t => new Pair(rand.Next(), t)).
                OrderBy(pair => (int)pair.First).
                Select(pair => (T)pair.Second).ToList();
        }

        /// <summary>
        /// Shuffle items in list
        /// </summary>
        /// <typeparam name="T">Type of elements of source</typeparam>
        /// <param name="source">item list</param>
        public static void Shuffle<T>(this List<T> source)
        {
            Random rand = new Random(Variables.MainRandom.GetNext(int.MaxValue));
            // The shuffled copy is written back index by index, so the caller's list instance and
            // its Count stay the same.
            List<T> shuffleList = source.Select(t => new Pair(rand.Next(), t)).
                OrderBy(pair => (int)pair.First).
                Select(pair => (T)pair.Second).ToList();
            for (int i = 0; i < source.Count; i++)
            {
                source[i] = shuffleList[i];
            }
        }

        /// <summary>
        /// Computes Hash (md5) for string
        /// </summary>
        /// <param name="source">string to be hashed</param>
        /// <returns>the hash as string</returns>
        public static string GetMD5Hash(this string source)
        {
            using (MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider())
            {
                // ASCII encoding turns every non-ASCII character into '?', so different strings
                // can produce the same hash.
                byte[] data = Encoding.ASCII.GetBytes(source);
                data = md5Hasher.ComputeHash(data);
                string hash = string.Empty;
                for (int i = 0; i < data.Length; i++)
                {
                    // Each byte becomes two lowercase hex digits, so the result is always 32
                    // characters long.
                    hash += data[i].ToString("x2").ToLower();
                }

                return hash;
            }
        }

        public static string RemoveCSharpComments(this string source)
        {
            // String literals are matched as alternatives, so comment markers inside them stay. A
            // // comment is replaced by a newline, keeping line breaks, but one on the last line
            // with no trailing newline is not removed.
            return Regex.Replace(
                source, 
                "/\\*(.*?)\\*/|//(.*?)\\r?\\n|\"((\\\\[^\\n]|[^\"\\n])*)\"|@(\"[^\"]*\")+",
                me =>
                    {
                        if (me.Value.StartsWith("/*") || me.Value.StartsWith("//"))
                        {
                            return me.Value.StartsWith("//") ? Environment.NewLine : string.Empty;
                        }

                        // Keep the literal strings
                        return me.Value;
                    },
                RegexOptions.Singleline);
        }

        /// <summary>
        /// The check uri.
        /// </summary>
        /// <param name="url">
        /// The url.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool CheckUri(this string url)
        {
            try
            {
                // ReSharper disable ObjectCreationAsStatement
                new UriBuilder(url);

                // ReSharper restore ObjectCreationAsStatement
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true if the whole form lies within the working area of any monitor, otherwise false
        /// </summary>
        /// <param name="form"> Form to check </param>
        /// <returns>True if the form is entirely on one screen, otherwise false</returns>
        public static bool IsOnScreen(this Form form)
        {
            try
            {
                Screen[] screens = Screen.AllScreens;
                foreach (Screen screen in screens)
                {
                    // The form must fit entirely within a single screen's working area; a form
                    // spanning two monitors returns false.
                    Rectangle formRectangle = new Rectangle(form.Left, form.Top, form.Width, form.Height);

                    if (screen.WorkingArea.Contains(formRectangle))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
