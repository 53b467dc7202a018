namespace InstHost
{
    /// <summary>
    /// Texts looked up by number. The table behind the numbers is hidden, so every number gives
    /// an empty text.
    /// </summary>
    internal static class StringResources
    {
        internal static string GetString(int id)
        {
            return string.Empty;
        }
    }
}
