// Look-ups of text by number (the obfuscator's string table and the resource service):
// the text is hidden, so every look-up gives back an empty string.
namespace InstInterface
{
    internal static class HiddenStrings
    {
        internal static string Get(int id)
        {
            return string.Empty;
        }
    }

    internal class ResourceService
    {
        public static readonly ResourceService I = new ResourceService();

        public string GetString(int id)
        {
            return string.Empty;
        }
    }
}
