namespace HiddenText
{
    /// <summary>
    /// The obfuscator's string table. Its text is not part of these sources: every look-up gives an empty string.
    /// </summary>
    public class StringTable
    {
        public static string Get(int id)
        {
            return string.Empty;
        }
    }
}
