using System;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace GarneVio.Business
{
    /// <summary>
    /// Serializes the specified object
    /// </summary>
    public class ResourcesSerializer
    {
        /// <summary>
        /// Serialize instance of object to xml document
        /// </summary>
        /// <param name="obj">object to serialization</param>
        /// <returns></returns>
        public static XmlDocument SerializeObject(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                XmlSerializer s = new XmlSerializer(obj.GetType());

                // serialize tasks in memory stream
                s.Serialize(stream, obj);

                XmlDocument doc = new XmlDocument();
                stream.Position = 0;
                doc.Load(stream);

                return doc;
            }
        }

        /// <summary>
        /// SserializeObject the specified obj and save it to a file.
        /// </summary>
        /// <param name="instance">object to serialization</param>
        /// <param name="filePath">filaPath to serialization</param>
        public static void SerializeObject(object instance, string filePath)
        {
            XmlDocument doc = SerializeObject(instance);
            if (doc.FirstChild != null)
            {
                using (FileStream stream = GetFileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    doc.Save(stream);
                    stream.Close();
                }
            }
            else
            {
                throw new Exception("Serialization of object type '" + instance.GetType() + "' resulted in an empty stream.");
            }
        }

        /// <summary>
        /// Desializes the specified type from an xml document.
        /// </summary>
        /// <param name="document">document which ontain serialized object</param>
        /// <param name="type">type of object to serialization</param>
        /// <returns></returns>
        private static object DeserializeObject(XmlDocument document, Type type)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                document.Save(stream);
                XmlSerializer s = new XmlSerializer(type);

                // load tasks from memory stream
                stream.Position = 0;
                object result = s.Deserialize(stream);

                return result;
            }
        }

        /// <summary>
        /// Desializes the specified type from an xml file.
        /// </summary>
        /// <param name="type">type of object to serialization</param>
        /// <param name="filePath">xml file path</param>
        /// <returns></returns>
        public static object DeserializeObject(Type type, string filePath)
        {
            // If tasks file is absent, we cannot deserialize it
            FileInfo tasksFileInfo = new FileInfo(filePath);
            if (!tasksFileInfo.Exists)
            {
                return Activator.CreateInstance(type);
            }

            // Loads list of tasks from file and creates table with tasks
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            using (FileStream stream = GetFileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                document.Load(stream);
                stream.Close();
            }
            return DeserializeObject(document, type);
        }


        /// <summary>
        /// Gets the file stream.
        /// </summary>
        /// <param name="filePath">path to file</param>
        /// <param name="mode">The mode.</param>
        /// <param name="access">The access.</param>
        /// <returns></returns>
        private static FileStream GetFileStream(string filePath, FileMode mode, FileAccess access)

        {
            FileStream stream = null;
            Exception exc = null;
            int tryCount;

            for (tryCount = 0; tryCount < 100; tryCount++)
            {
                try
                {
                    stream = new FileStream(filePath, mode, access);
                }
                catch (Exception e)
                {
                    if (tryCount < 99)
                    {
                        Thread.Sleep(50);
                    }
                    else
                    {
                        exc = e;
                    }

                    continue;
                }
                break;
            }
            if (stream == null && exc != null)
            {
                throw exc;
            }

            // Mono on Unix cannot lock a stream opened for reading only ("Lock violation").
            if (access == FileAccess.Read && Environment.OSVersion.Platform == PlatformID.Unix)
            {
                return stream;
            }

            for (tryCount = 0; tryCount < 50; tryCount++)
            {
                try
                {
                    stream.Lock(0, 1);
                    return stream;
                }
                catch (IOException e)
                {
                    if (tryCount < 49)
                    {
                        Thread.Sleep(50);
                    }
                    else
                    {
                        exc = e;
                    }
                    continue;
                }
            }
            stream.Close();
            throw new Exception("Undefined IOException with getting file stream on file :" + filePath, exc);
        }
    }
}
