/*
 * Reads and writes objects in XML files at the location set by XmlClassStorageAttribute: a file
 * name and a root XPath that defaults to the type name. The file overloads load or create an
 * XmlDocument. The document overloads find or create the root element and run the base serializer
 * on it through an XmlSerializationProvider. Each file operation is retried on any exception up to
 * ten times with a 25 ms pause, and the last exception is rethrown if every attempt fails.
 */
using System;
using System.IO;
using System.Xml;
using System.Threading;
using System.Diagnostics;
using GarneVio.Common.XML;
using GarneVio.Client.Shared.SystemCore.Win32;

namespace GarneVio.Reflection.Serialization.Specific
{
    /// <summary>
    /// Xml serializer class.
    /// </summary>
    public class XmlSerializer : BaseSerializer
    {
        #region Constructors

        private XmlSerializer(XmlElement root) : base(new XmlSerializationProvider(root))
        {
        }

        #endregion

        #region Static methods

        /// <summary>
        /// The file name may be null when the class has no attribute; File.Exists then returns
        /// false, and the object is left unchanged.
        /// </summary>
        public static void ReadObject(object obj)
        {
            Trace.Assert(obj != null, "Object to Serialize cannot be null");

            string xFileName = XmlClassStorageAttribute.GetObjectStorageFileName(obj);
            ReadObject(obj, xFileName);
        }

        public static void ReadObject(object obj, string fileName)
        {
            const int MaxRetries = 10;
            Exception xException = null;

            Trace.Assert(obj != null, "Object to Serialize cannot be null");

            // A missing file is not an error; the object keeps its current state.
            if (!File.Exists(fileName))
                return;

            for (int i = 0; i < MaxRetries; i++)
            {
				try
				{
                    using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
					{
                        // An empty file is skipped but still counts as a successful read.
                        if (fs.Length > 0)
                        {
                            XmlDocument xDocument = new XmlDocument();
                            // With no resolver, external DTDs and entities are not fetched while
                            // loading.
                            xDocument.XmlResolver = null;
                            try
                            {
                                xDocument.Load(fs);
                            }
                            finally
                            {
                                // Closing the stream before the object is populated releases the
                                // file early.
                                fs.Close();
                            }

                            ReadObject(obj, xDocument);
                        }
					}
					// Reached only on success, which ends the retry loop.
					return;
				}
                catch (Exception e)
				{
					xException = e;
					// Pauses briefly before the next attempt; after ten failures the last
					// exception is thrown.
					Thread.Sleep(25);
				}
			}

			if (xException != null)
			{
				throw xException;
			}
        }

        public static void ReadObject(object obj, XmlDocument document)
        {
            string xRootPath = XmlClassStorageAttribute.GetObjectStorageRootPath(obj);
            // A missing root element means nothing is stored for this object, so the object is
            // left as is.
            XmlElement xRoot = document.SelectSingleNode(xRootPath) as XmlElement;
            if (xRoot != null)
            {
                XmlSerializer xSerializer = new XmlSerializer(xRoot);
                xSerializer.DoReadObject(obj);
            }
        }

        public static void WriteObject(object obj)
        {
            Trace.Assert(obj != null, "Object to Serialize cannot be null");

            string xFileName = XmlClassStorageAttribute.GetObjectStorageFileName(obj);
            WriteObject(obj, xFileName);
        }

        public static void WriteObject(object obj, string fileName)
        {
            const int MaxRetries = 10;
            Exception xException = null;

            Trace.Assert(obj != null, "Object to Serialize cannot be null");

			// The target directory is prepared first; if that reports failure, nothing is written
			// and no error is raised.
			if (!Win32Helper.ForceDirectories(Path.GetDirectoryName(fileName)))
				return;

            for (int i = 0; i < MaxRetries; i++)
            {
				try
				{
                    // Opening read-write lets existing content be merged: the current document is
                    // loaded, this object's root element is rewritten in it, and the whole
                    // document is saved back.
                    using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
					{
                        try
                        {
                            XmlDocument xDocument = new XmlDocument();
                            xDocument.XmlResolver = null;
                            if (fs.Length > 0)
                            {
                                try
                                {
                                    xDocument.Load(fs);
                                }
                                catch (XmlException)
                                {
                                    // Unparsable content is discarded and replaced by a fresh
                                    // document, so the write does not fail.
                                    xDocument = new XmlDocument();
                                }
                            }
                            XmlElement xElement = WriteObject(obj, xDocument);
                            if (xElement != null)
                            {
								// Rewinds and truncates before saving, so a shorter document
								// leaves no stale tail of the old content.
								fs.Position = 0;
								fs.SetLength(0);

                                xDocument.Save(fs);
                            }
                        }
                        finally
                        {
                            fs.Close();
                        }
					}
                    return;
                }
				catch (Exception e)
				{
					xException = e;
					Thread.Sleep(25);
				}
			}

			if (xException != null)
			{
				throw xException;
			}
        }

        public static XmlElement WriteObject(object obj, XmlDocument document)
        {
            string xRootPath = XmlClassStorageAttribute.GetObjectStorageRootPath(obj);
            XmlElement xRoot = document.SelectSingleNode(xRootPath) as XmlElement;

            // Creates the root path when it is absent, so a write has a target unless creation
            // fails.
            if (xRoot == null)
                xRoot = XmlInterpretter.CreateElement(document, xRootPath, document, true);

            if (xRoot != null)
            {
                XmlSerializer xSerializer = new XmlSerializer(xRoot);
                xSerializer.DoWriteObject(obj);
            }

            // A null result tells the file overload not to save.
            return xRoot;
        }

        #endregion
    }
}
