/*
 * Deep-copies any object graph by serializing it with BinaryFormatter into a memory stream and
 * deserializing it back, so every object in the graph must be serializable.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Global
{
    public class SimpleCloner
    {
        public static object Clone(object input)
        {
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, input);
            stream.Position = 0;
            return formatter.Deserialize(stream);
        }
    }
}
