using System;

namespace InstHost
{
    /// <summary>
    /// A random source seeded from a key, alive for the start-up of the program.
    /// </summary>
    internal sealed class ObfuscationRandom : IDisposable
    {
        private Random random;

        public ObfuscationRandom(string key)
        {
            random = new Random(key.GetHashCode());
        }

        public void Dispose()
        {
            random = null;
        }
    }
}
