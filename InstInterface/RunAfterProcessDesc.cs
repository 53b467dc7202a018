/*
 * Plain data holder pairing a name and path with a checked flag.
 */
namespace InstInterface
{
    public class RunAfterProcessDesc
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public bool Checked { get; set;}
    }
}
