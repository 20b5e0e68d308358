/*
 * Holds a patch file's name and its header of PatchBlock entries. The header can be loaded from an
 * XmlDocument or an XML stream, or from the patch file itself. In the patch file, the first eight
 * bytes give the offset of a zipped XML header stored from there to the end of the file. Each load
 * sorts the blocks by number and recalculates their offsets, and throws if the recalculation
 * fails. The header can be saved back to an XmlDocument or a stream.
 */
using GarneVio.ZipLib;
using System;
using System.IO;
using System.Xml;

using GarneVio.Client.Shared.Exceptions;
using GarneVio.Logging;
using GarneVio.Reflection.Serialization.Specific;
using GarneVio.ZipLib.Common;

namespace GarneVio.Business.Backuper.Patching
{
	public class PatchFile
	{
		public PatchFile(string patchFileName)
		{
			this.fileName = patchFileName;
		}

		private readonly string fileName;
        private readonly PatchFileHeader header = new PatchFileHeader();

		/// <summary>
		/// Skipped blocks add nothing; for example, non-skipped blocks of 4096 and 1000 bytes plus
		/// a skipped one give 5096.
		/// </summary>
		internal long Length
		{
			get
			{
				long patchSize = 0;
				foreach (PatchBlock block in header)
				{
					if (!block.skipped)
					{
						patchSize += block.BlockSize;
					}
				}
				return patchSize;
			}
		}

		public void LoadHeader(XmlDocument document)
		{
			XmlSerializer.ReadObject(header, document);
			// Sorting has to come first, since each offset is derived from the previous
			// non-skipped block in block-number order.
			Header.Sort();
		    var isRecalculated = Header.ReCalculateOffsets();
            if (!isRecalculated)
            {
                EventLogWriter.WriteError("Block recalculation failed!");
                throw new Exception("Block recalculation failed!");
            }
		}
        public void LoadHeader(Stream input)
        {
            XmlDocument document = new XmlDocument();
            document.Load(input);
            LoadHeader(document);
        }

        /// <summary>
        /// The version string is handed to ZipHelper.UnzipStream64 when unpacking the header.
        /// </summary>
        public void LoadHeader(string patchClientVersion)
        {
            try
            {
                using (Stream stream = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                {
                    byte[] buffer = new byte[PatchingConstants.PatchHeaderSize];
                    stream.Read(buffer, 0, PatchingConstants.PatchHeaderSize);

                    // The first PatchHeaderSize bytes hold the header's position as a UInt64;
                    // everything from there to the end of the file is read as the compressed
                    // header.
                    UInt64 offset = BitConverter.ToUInt64(buffer, 0);

                    stream.Position = (long)offset;

                    byte[] fileBuffer = new byte[stream.Length - stream.Position];
                    stream.Read(fileBuffer, 0, fileBuffer.Length);

                    using (MemoryStream msBuffer = new MemoryStream(fileBuffer))
                    {
                        using (Stream output = new MemoryStream())
                        {
                            ZipHelper.UnzipStream64(msBuffer, output, patchClientVersion, -1);
                            output.Position = 0;
                            LoadHeader(output);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including unreadable XML or a failed offset recalculation, is
                // rethrown as ExchangeVersionException, with the original as the inner exception.
                throw new ExchangeVersionException("Probably, it is a wrong Exchange version", ex);
            }
        }

		public void SaveHeader(XmlDocument document)
		{
			XmlSerializer.WriteObject(header, document);
		}
		private void SaveHeader(string logfileName)
		{
			XmlSerializer.WriteObject(header, logfileName);
		}
		public void SaveHeader(Stream output)
		{
			XmlDocument document = new XmlDocument();
			SaveHeader(document);
			document.Save(output);
		}

		public PatchFileHeader Header
		{
			get
			{
				return header;
			}
		}

		public string FileName
		{
			get
			{
				return fileName;
			}
		}

		public string Name
		{
			get
			{
				return Path.GetFileName(FileName);
			}
		}
	}
}
