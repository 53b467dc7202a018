/*
 * Extracts from an HTML string the elements whose tag names appear in a semicolon-separated
 * filter, and returns them one per line. TagFilter scans for '<' and hands each tag to
 * _getFilteredElement. That method reads the name with _getTag and, for a listed tag, copies text
 * up to the matching closing tag by counting nesting depth. Void tags in notBorderTags end at
 * their first '>'. Each call stores its filter in the _tags field, which all calls on one instance
 * share.
 */
using System;
using System.Linq;
using System.Text;

namespace Global.Helpers
{
    public class HtmlTagFilter
    {
        /// <summary>
        /// Marker returned by _getFilteredElement for a closing tag of a void tag from the filter,
        /// such as "&lt;/img&gt;".
        /// </summary>
        private const string VOID_CLOSING_TAG = "_!d4Rt)-1Nu";
        private char[] _opers = new char[] { '<' };
        private char[] _ends = new char[] { ' ', '>' };

        public static string[] DefaultTags = new[] {
            /*    прорисовки  */
			"input", "select", "multiselect", "textarea", "body", "form",
            /* теги пикч AreaDetection */
			"a","img","button","div","label","font","frame","iframe","span","p",
        };

        private string[] _tags;

        private static string[] notBorderTags = new[]{"input",
            "img",
            "frame",
            "link",
            "meta",
            "param",};

        public string TagFilter(string filter, string source)
        {
            // Lower-cased and trimmed, so "IMG ; a" selects img and a. Tag names are lower-cased
            // before being compared with this list.
            _tags = filter.ToLower()
                        .Split(new char[] { ';' })
                        .Select(s => s.Trim())
                        .ToArray();
            StringBuilder output = new StringBuilder();

            int i = 0, last = 0;
            while (i < source.Length)
            {
                if (_opers.Contains(Char.ToLower(source[i])))
                {
                    string tagToAdd = _getFilteredElement(source, ref i);
                    // A void-closing marker while output is still empty is dropped, since there is
                    // no earlier line to join it to.
                    if (tagToAdd != null && (tagToAdd != VOID_CLOSING_TAG || output.Length > 0))
                    {
                        if (tagToAdd == VOID_CLOSING_TAG)
                        {
                            // The marker is replaced by the raw source from just after the
                            // previous element up to the current index. The previous line break is
                            // removed so this text continues that element's line.
                            tagToAdd = source.Substring(last + 1, i - last);

                            output.Remove(output.Length - Environment.NewLine.Length, Environment.NewLine.Length);
                        }
                        // last records where the previous element ended, for the substring above.
                        last = i;
                        output.AppendLine(tagToAdd);
                    }
                }
                else
                    i++;
            }

            return output.ToString();
        }

        private string _getFilteredElement(string input, ref int index)
        {
            string tag = _getTag(input, ref index);

            // _getTag stops at a space, so only the tag name is compared, not its attributes.
            if (!_tags.Contains(tag.ToLower()))
            {
                // A closer such as "/img" for a listed void tag returns the marker. Any other
                // unlisted tag, including closers of listed non-void tags, returns null. In both
                // cases index has already moved past the tag name, so scanning resumes after it.
                if (tag.StartsWith("/", StringComparison.OrdinalIgnoreCase) &&
                    _tags.Contains(tag.Substring(1).ToLower()) &&
                    notBorderTags.Contains(tag.Substring(1).ToLower()))
                    return VOID_CLOSING_TAG;
                else
                    return null;
            }
            else
            {
                StringBuilder retVal = new StringBuilder();
                retVal.Append('<');
                retVal.Append(tag);
                // мы уже прочитали открывающий таг
                int depth = 1;

                // Counts nested open and close tags of the same name; depth returns to 0 at the
                // matching close tag.
                while (depth != 0 && index < input.Length)
                {
                    if (_opers.Contains(Char.ToLower(input[index])))
                    {
                        retVal.Append(input[index]);
                        string nextTag = _getTag(input, ref index);

                        retVal.Append(nextTag);
                        // Same-name opening tags raise depth and same-name closers lower it. In
                        // "<div><div></div></div>", the outer div ends at the second "</div>".
                        if (nextTag.Equals(tag, StringComparison.OrdinalIgnoreCase))
                            depth++;
                        else if (nextTag.StartsWith("/") &&
                            nextTag.Equals("/" + tag, StringComparison.OrdinalIgnoreCase))
                            depth--;
                    }
                    else if (notBorderTags.Contains(tag.ToLower()) && input[index] == '>')
                        depth = 0;
                    else
                        retVal.Append(input[index++]);
                }

                // The closing '>' is never consumed inside the loop, so it is added here. If the
                // input ends first, the element is returned without it.
                if (depth == 0)
                    retVal.Append(">");
                return retVal.ToString();
            }
        }

        private string _getTag(string input, ref int index)
        {
            StringBuilder retVal = new StringBuilder();
            // Steps over '<' when index is on it, skips spaces, then reads up to a space or '>'.
            // So "< a href=x>" gives "a" and "</div>" gives "/div".
            if (_opers.Contains(Char.ToLower(input[index]))) index++;
            /* пропускаем лишние пробелы */
            while (index < input.Length && input[index] == ' ') index++;
            while (index < input.Length && !_ends.Contains(Char.ToLower(input[index])))
            {
                retVal.Append(input[index]);
                index++;
            }
            return retVal.ToString();
        }
    }
}
