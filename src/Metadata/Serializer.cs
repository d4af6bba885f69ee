namespace LORVIVIO.TechArt.Metadata.Serialization
{
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Reads and writes metadata files as XML named after the classes and members.
    /// </summary>
    public static class Serializer
    {
        public static T Deserialize<T>(string filePath)
        {
            using (FileStream stream = File.OpenRead(filePath))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public static void Serialize<T>(string filePath, T value)
        {
            using (FileStream stream = File.Create(filePath))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }
        }
    }
}
