using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using GarneVio.Client.Shared.Exceptions;
using GarneVio.Client.Shared.Generic;


namespace GarneVio.Client.Shared.IO
{
    public static class IOHelper
    {
        // used to remove the unnecessary namespace bullshit the .net framework force on you
        private static XmlSerializerNamespaces namespaceCleaner = new XmlSerializerNamespaces(new[] {new XmlQualifiedName("", "")});
        /// <summary>
        /// Loads an xml seriailzed file into a class. The class, and its suroundings has to have Xml serialization attributes on it
        /// returns null if not found, and throws if something goes wrong.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="file"></param>
        /// <returns></returns>
        public static T LoadSerialized<T>(string file) where T : class
        {
            T loadedObject = default(T);
            FileStream fileStream = null;
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            try
            {
                if (File.Exists(file))
                {
                    fileStream = new FileStream(file, FileMode.Open);
                    loadedObject = xmlSerializer.Deserialize(fileStream) as T;
                    fileStream.Close();
                }
            }
            catch (Exception)
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }

                throw new ExchangeVersionException("Probably it is the wrong Exchange version");
            }
            return loadedObject;
        }

        public static T LoadSerialized<T>(XmlTextReader xmlTextReader) where T : class
        {
            T loadedObject = default(T);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            try
            {
                loadedObject = xmlSerializer.Deserialize(xmlTextReader) as T;
            }
            catch (Exception)
            {
                throw new ExchangeVersionException("Probably it is the wrong Exchange version");
            }
            return loadedObject;
        }


        /// <summary>
        /// Serializes a data class to an xml file. The class, and its suroundings has to have Xml serialization attributes on it
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <param name="file"></param>
        public static void SaveSerialized<T>(T data, string file) where T : class
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            SaveSerialized(xmlSerializer, data, file);
        }

        public static void SaveSerialized<T>(T data, Type[] extraTypes, string file) where T : class
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T), extraTypes);
            SaveSerialized(xmlSerializer, data, file);
        }

        private static void SaveSerialized(XmlSerializer serializer, Object data, string file)
        {
            FileStream fileStream = null;
            try
            {
                var directory = Path.GetDirectoryName(file);
                if(!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                
                fileStream = new FileStream(file, FileMode.Create);
                // we cant use the normal serialize here, since that one inserts a stupid namespace that we dont want
                serializer.Serialize(fileStream, data, namespaceCleaner);
                fileStream.Close();
            }
            catch (Exception)
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }
    }
}
