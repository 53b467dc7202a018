namespace InstInterface
{
    /// <summary>
    /// A licence file set delivered for a product; Content is a zip archive.
    /// </summary>
    public interface ILicense
    {
        byte[] Content { get; }
    }
}
