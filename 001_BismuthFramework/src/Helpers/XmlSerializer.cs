/*
 * Adds typed load and save methods to the standard XmlSerializer for one root type T, plus
 * optional extra types. Load overloads without a mode use OpenOrCreate. Overloads without a
 * default return default(T) when the file is empty. Save always replaces the file's contents.
 */
using System;
using System.IO;

namespace Bismuth.Framework.Helpers
{
    public class XmlSerializer<T> : System.Xml.Serialization.XmlSerializer
    {
        public XmlSerializer()
            : base(typeof(T))
        {
        }

        public XmlSerializer(params Type[] extraTypes)
            : base(typeof(T), extraTypes)
        {
        }

        public T Load(string fileName)
        {
            return Load(fileName, FileMode.OpenOrCreate, default(T));
        }

        public T Load(string fileName, T defaultValue)
        {
            return Load(fileName, FileMode.OpenOrCreate, defaultValue);
        }

        public T Load(string fileName, FileMode fileMode)
        {
            return Load(fileName, fileMode, default(T));
        }

        public T Load(string fileName, FileMode fileMode, T defaultValue)
        {
            // Opened read-only, so this stream is used only for deserializing.
            using var stream = new FileStream(fileName, fileMode, FileAccess.Read);

            T result;

            // An empty file is not valid XML, so defaultValue is returned instead of attempting to
            // deserialize it.
            if (stream.Length == 0)
                result = defaultValue;
            else
            {
                // If deserialization throws, the using declaration still closes the stream.
                result = (T)Deserialize(stream);
            }

            stream.Close();

            return result;
        }

        public void Save(string fileName, T value)
        {
            // FileMode.Create truncates an existing file, so an old, longer document leaves no
            // trailing bytes.
            using var stream = new FileStream(fileName, FileMode.Create);

            Serialize(stream, value);

            stream.Flush();
            stream.Close();
        }
    }
}
