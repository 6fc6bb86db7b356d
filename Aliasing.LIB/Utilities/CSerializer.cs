/*
 * Serializes any object with XmlSerializer into UTF-8 XML and returns either the text or just its
 * size in bytes. Both methods map the empty prefix to the empty namespace, so the usual xsi and
 * xsd namespace declarations are left out. Both also turn an InvalidOperationException from the
 * serializer into an empty result.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Aliasing.LIB.Utilities
{
    public static class CSerializer
    {
        public static String SerializeObject<T>(T obj)
        {
            try
            {
                var memoryStream = new MemoryStream();

                //get rid of the namespaces
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                namespaces.Add(string.Empty, string.Empty);

                // A UTF8Encoding built this way writes no byte order mark, so the returned string
                // starts directly with the XML declaration.
                var encoder = new UTF8Encoding();
                using (var streamWriter = new StreamWriter(memoryStream, encoder))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(streamWriter, obj, namespaces);
                }

                // Read after the writer is disposed, so all buffered text has been flushed into
                // the stream.
                return encoder.GetString(memoryStream.ToArray());
            }
            catch (InvalidOperationException)
            {
                return string.Empty;
            }
        }

        public static Int64 GetSizeOfSerialisedObject<T>(T obj)
        {
            try
            {
                var memoryStream = new MemoryStream();
                var serializer = new XmlSerializer(typeof(T));

                //get rid of the namespaces
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                namespaces.Add(string.Empty, string.Empty);

                var encoder = new UTF8Encoding();
                using (var streamWriter = new StreamWriter(memoryStream, encoder))
                {
                    serializer.Serialize(streamWriter, obj, namespaces);
                }

                // The byte count is read after the writer has been disposed, so it includes every
                // flushed byte; ToArray still works on the closed MemoryStream.
                return memoryStream.ToArray().LongLength;
            }
            catch(InvalidOperationException)
            {
                return 0;
            }
        }
    }
}
