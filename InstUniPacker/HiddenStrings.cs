namespace InstUniPacker
{
    /// <summary>
    /// The obfuscator's string table. Its text is hidden: every look-up gives an empty string.
    /// </summary>
    public class HiddenStrings
    {
        public static string Get(int id)
        {
            return string.Empty;
        }
    }
}
