/*
 * Adds typed load and save methods to the standard XmlSerializer for one root type T, plus
 * optional extra types. Load opens the file read-only and returns the given default, or
 * default(T), when the file is empty, instead of deserializing. Save recreates the file and writes
 * T's XML into it. Both methods dispose their stream on return or on an exception.
 */
using System;
using System.IO;

namespace Bismuth.Framework.Xml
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

        /// <summary>
        /// Uses OpenOrCreate, and the file's contents decide the result: data is deserialized, an
        /// empty file gives default(T).
        /// </summary>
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
            using (var stream = new FileStream(fileName, fileMode, FileAccess.Read))
            {
                // An empty file is not valid XML, so deserialization is attempted only when the
                // file has content.
                if (stream.Length > 0)
                    return (T)Deserialize(stream);

                return defaultValue;
            }
        }

        public void Save(string fileName, T value)
        {
            // FileMode.Create truncates an existing file, so a shorter document leaves no stale
            // trailing bytes.
            using (var stream = new FileStream(fileName, FileMode.Create))
            {
                Serialize(stream, value);

                // Flushed explicitly before the using block disposes the stream.
                stream.Flush();
            }
        }     
    }
}
