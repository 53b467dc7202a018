namespace euCGOQgV7rmeFGFyYK
{
    /// <summary>
    /// The obfuscator's string table. Its text is not part of these sources: every look-up gives an empty string.
    /// </summary>
    public class iQw8q5BF45SXloumeL
    {
        public static string Pvxw6EnB6S(int id)
        {
            return string.Empty;
        }
    }
}
