/*
 * Converts objects of type T to and from XML text with XmlSerializer, using Constants.Charset for
 * bytes in both directions. Deserialize returns default(T) for null or whitespace input instead of
 * throwing. Both methods are static and keep no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using ZalsaLor.services;

namespace ZalsaLor.xmlHelpers
{
    public class XMLSerializer<T>
    {
        public static T Deserialize(String serializedObject)
        {
            // Null, empty or whitespace-only input becomes a zero-length array, which the length
            // check below turns into default(T).
            byte[] byteArray = String.IsNullOrWhiteSpace(serializedObject) ? new List<byte>().ToArray() :
               Constants.Charset.GetBytes(serializedObject);
            using (var memoryStream = new MemoryStream(byteArray))
            {
                memoryStream.Position = 0;

                // If the stream length is 0 bytes, the XmlSerializer deserialization will fail with the 
                // unhelpful error: Error in line 1 position 1. Expecting element 'TASKINFO' from namespace ''..
                if (memoryStream.Length <= 0)
                {
                    return default(T);
                }

                // DTDs are skipped and no resolver is set, so external entities are not fetched
                // while reading.
                var readerSettings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Ignore,
                    XmlResolver = null
                };
                object deserializedObject;
                using (XmlReader xmlReader = XmlReader.Create(memoryStream, readerSettings))
                {
                    deserializedObject = new XmlSerializer(typeof(T)).Deserialize(xmlReader);
                }
                // A null result also fails this test and ends in the exception below.
                if (deserializedObject is T)
                {
                    return (T)deserializedObject;
                }
                throw new ArgumentException("Failed to deserialize input '" + serializedObject + "'to " + typeof(T).FullName);
            }
        }

        public static String Serialize(T t)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (StreamWriter streamWriter = new StreamWriter(memoryStream, Constants.Charset))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(streamWriter, t);
                }
                // The writer is disposed first so its buffered bytes are flushed; reading earlier
                // could yield a truncated document.
                byte[] byteArray = memoryStream.ToArray();
                return Constants.Charset.GetString(byteArray);
            }
        }
    }
}
