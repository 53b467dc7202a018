// Look-ups of text by number (the obfuscator's string table and the resource service):
// the text is hidden, so every look-up gives back an empty string.
namespace opUy6WCRi8oEnK1nBq
{
    internal static class cjDwc5bFP043BXqrEp
    {
        internal static string Vn7NkdrI29(int id)
        {
            return string.Empty;
        }
    }
}

namespace InstInterface
{
    internal class ResourceService
    {
        public static readonly ResourceService I = new ResourceService();

        public string GetString(int id)
        {
            return string.Empty;
        }
    }
}
