using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace BraviRix.Utilities.SerializationUtils
{
    public static class Serializer
    {
        public static void SerializeXml(object serializationObject, string fullPath)
        {
            var serializer = new XmlSerializer(serializationObject.GetType());
            using (var writer = new StreamWriter(fullPath))
            {
                serializer.Serialize(writer, serializationObject);
            }
        }

        /// <summary>
        /// Reads an object of the type from the file. With useCanDeserializeToCheck a file whose
        /// root does not fit the type gives null; with catchExceptions any failure gives null.
        /// </summary>
        public static object DeserializeXml(Type serializationClass, string fullPath, bool catchExceptions, bool useCanDeserializeToCheck)
        {
            try
            {
                var serializer = new XmlSerializer(serializationClass);
                using (var reader = XmlReader.Create(fullPath))
                {
                    if (useCanDeserializeToCheck && !serializer.CanDeserialize(reader))
                        return null;
                    return serializer.Deserialize(reader);
                }
            }
            catch (Exception)
            {
                if (catchExceptions)
                    return null;
                throw;
            }
        }
    }
}
