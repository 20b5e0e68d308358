/*
 * Holds the block checksums of a remote file, each pairing a weak and a strong checksum with a
 * block number, plus the size of the file's last block. The set is built either from an XML stream
 * or from an array; either way, every weak checksum is hashed into hashList, and hashTable maps
 * each hash to the index of its first occurrence. The same XML layout that ReadStream parses is
 * produced by WriteToStream. HashFromList and HashFromTable let a caller look up candidate blocks
 * by hash.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Reflection.Serialization.Specific;
using GarneVio.Reflection.Serialization;
using Object = System.Object;
using DiagnosticsService=GarneVio.Diagnostics.Interfaces.DiagnosticsService;
using DiagnosticLevel = GarneVio.Diagnostics.Interfaces.DiagnosticLevel;

namespace GarneVio.Business.Backuper.CheckSum
{
	/// <summary>
	/// Enumerating the set yields the RemoteCheckSum entries in their current order, which is
	/// sorted by hash when the set was built from an array.
	/// </summary>
	[XmlClassStorage(null, "remote-check-sums")]
	public class RemoteCheckSums : IEnumerable
	{
        /// <summary>
        /// Maps a weak-checksum hash to the first index in checkSums and hashList that carries that
        /// hash; it is rebuilt by CalculateRemoteHashes.
        /// </summary>
        [MemberStorage(false)]
        private readonly Hashtable hashTable = new Hashtable();

        [MemberStorage("checksums")]
        [ElementStorage("checksum")]
        private RemoteCheckSum[] checkSums;

        [MemberStorage("last-block-size")]
        private int lastBlockSize;

        /// <summary>
        /// Parallel to checkSums: hashList[i] is the hash of checkSums[i].CheckSum.weakCS.
        /// </summary>
        [MemberStorage(false)]
        private int[] hashList;

        public int Count { get { return checkSums.Length; } }

        public int LastBlockSize
        {
            get { return this.lastBlockSize; }
        }

        public RemoteCheckSum this[int index]
        {
            get { return checkSums[index]; }
        }

        /// <summary>
        /// Entries read from the stream keep their file order and are not sorted before the hash
        /// table is built.
        /// </summary>
        public RemoteCheckSums(Stream stream)
        {
            ReadStream(stream);
            CalculateRemoteHashes(false);
        }

        /// <summary>
        /// Sorts the given array in place by hash, so the caller's array is reordered.
        /// </summary>
        public RemoteCheckSums(RemoteCheckSum[] checkSums)
        {
            this.checkSums = checkSums;
            CalculateRemoteHashes(true);
        }

        /// <summary>
        /// The base constructor runs first, so the entries are already sorted and hashed when
        /// lastBlockSize is set.
        /// </summary>
        public RemoteCheckSums(RemoteCheckSum[] checkSums,int lastBlockSize) : this(checkSums)
        {
            this.lastBlockSize = lastBlockSize;        
            
        }

        /// <summary>
        /// Every entry must have a non-null CheckSum, because weakCS is read from each one.
        /// </summary>
        private void CalculateRemoteHashes(bool doSort)
        {
            this.hashList = new int[checkSums.Length];
            this.hashTable.Clear();

            int i = 0;
            foreach (RemoteCheckSum checkSum in checkSums)
            {
                this.hashList[i++] = ChecksumCounter.ComputeChecksumHash(checkSum.CheckSum.weakCS);
            }

            if (doSort)
            {
                // Sorts the keys and reorders checkSums alongside them, so hashList[i] still
                // matches checkSums[i].
                Array.Sort<int, RemoteCheckSum>(hashList, checkSums);
            }

            // Only the first index of each hash is stored. For example, hashes [7,3,7] are sorted
            // to [3,7,7], which gives the table {3:0, 7:1}. After sorting, entries with equal
            // hashes sit next to each other starting at the stored index.
            for (i = 0; i < hashList.Length; i++)
            {
                if (!hashTable.ContainsKey(hashList[i]))
                {
                    hashTable.Add(hashList[i], i);
                }
            }
        }

        /// <summary>
        /// Rewinds the stream before parsing, so a stream that was just written, such as the one
        /// from GetMemoryStream, can be passed straight in.
        /// </summary>
        public void ReadStream(Stream csStream)
        {
            csStream.Position = 0;
            // An empty stream raises ChecksumIsEmptyException instead of producing an empty set.
            if (csStream.Length == 0)
            {
                ChecksumIsEmptyException x = new ChecksumIsEmptyException();
                throw x;
            }

            XmlTextReader Reader = new XmlTextReader(csStream);
            ArrayList checkSumsArray = new ArrayList();
            RemoteCheckSum remoteCheckSum = null;
            ArrayList strongCSBytes = null;
            bool IsReadingCheckSum = false;
            while (Reader.Read())
            {
                if (Reader.NodeType == XmlNodeType.Element)
                {
                    switch (Reader.Name)
                    {
                        // Matches the inner element that WriteToStream writes inside
                        // last-block-size.
                        case "lastBlockSize":
                            Reader.Read();
                            this.lastBlockSize = int.Parse(Reader.Value);
                            break;

                        // Each new checksum element stores the entry collected so far; the last
                        // entry is stored after the loop.
                        case "checksum":
                            if (remoteCheckSum != null)
                            {
                                checkSumsArray.Add(remoteCheckSum);
                            }

                            remoteCheckSum = new RemoteCheckSum();
                            break;

                        // The gathered strongCS bytes are attached here, so BlockNumber must
                        // follow the CheckSum element, as WriteToStream writes it.
                        case "BlockNumber":
                            Reader.Read();
                            try
                            {
                                remoteCheckSum.BlockNumber = int.Parse(Reader.Value);
                            }
                            catch (Exception ex)
                            {
                                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Error, new object[0], ex);
                                throw;
                            }

                            // Throws if no strongCS container was read for this entry, because
                            // strongCSBytes is still null.
                            int len = strongCSBytes.Count;
                            remoteCheckSum.CheckSum.strongCS = new byte[len];
                            for (int i = 0; i < len; i++)
                            {
                                remoteCheckSum.CheckSum.strongCS[i] = (byte)strongCSBytes[i];
                            }

                            break;
                        case "CheckSum":
                            remoteCheckSum.CheckSum = new fileCheckSum();
                            IsReadingCheckSum = true;
                            break;
                        case "weakCS":
                            Reader.Read();
                            remoteCheckSum.CheckSum.weakCS = long.Parse(Reader.Value);
                            break;

                        // The outer strongCS element comes right after CheckSum and starts a new
                        // byte list; each nested strongCS element holds one decimal byte.
                        case "strongCS":
                            Reader.Read();
                            if (IsReadingCheckSum)
                            {
                                strongCSBytes = new ArrayList();
                            }
                            else
                            {
                                strongCSBytes.Add(byte.Parse(Reader.Value));
                            }

                            IsReadingCheckSum = false;
                            break;
                    }
                }
            }

            // Stores the last entry, which no following checksum element flushed.
            if (remoteCheckSum != null)
            {
                checkSumsArray.Add(remoteCheckSum);
            }

            int count = checkSumsArray.Count;
            this.checkSums = new RemoteCheckSum[count];
            for (int i = 0; i < count; i++)
            {
                this.checkSums[i] = (RemoteCheckSum)checkSumsArray[i];
            }
        }

		/// <summary>
		/// The returned stream is left positioned at its end, after the written XML.
		/// </summary>
		public MemoryStream GetMemoryStream()
		{
			MemoryStream stream = new MemoryStream();
			WriteToStream(stream);
			return stream;
		}

		public void WriteToFile(string path)
		{
			FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write);
			WriteToStream(stream);
			stream.Close();
		}

        /// <summary>
        /// Writes from the start of the stream without truncating it.
        /// </summary>
        private void WriteToStream(Stream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);
            // ASCII is enough here, because every value written is a decimal number.
            XmlTextWriter textWriter = new XmlTextWriter(stream, System.Text.Encoding.ASCII);
            textWriter.Formatting = Formatting.Indented;
            textWriter.WriteStartElement("remote-check-sums");

            if (checkSums != null)
            {
                textWriter.WriteStartElement("checksums");
                foreach (RemoteCheckSum rcs in checkSums)
                {
                    textWriter.WriteStartElement("checksum");
                    // An entry without a CheckSum still gets its checksum and BlockNumber
                    // elements.
                    if (rcs.CheckSum != null)
                    {
                        textWriter.WriteStartElement("CheckSum");

                        textWriter.WriteStartElement("weakCS");
                        textWriter.WriteString(rcs.CheckSum.weakCS.ToString());
                        textWriter.WriteEndElement();

                        if (rcs.CheckSum.strongCS != null)
                        {
                            textWriter.WriteStartElement("strongCS");
                            foreach (byte sum in rcs.CheckSum.strongCS)
                            {
                                textWriter.WriteStartElement("strongCS");
                                textWriter.WriteString(sum.ToString());
                                textWriter.WriteEndElement();
                            }
                            textWriter.WriteEndElement();
                        }
                        textWriter.WriteEndElement();
                    }

                    textWriter.WriteStartElement("BlockNumber");
                    textWriter.WriteString(rcs.BlockNumber.ToString());
                    textWriter.WriteEndElement();

                    textWriter.WriteEndElement();
                }

                textWriter.WriteEndElement();
            }
            // Writes lastBlockSize even when checkSums is null.
            textWriter.WriteStartElement("last-block-size");
            textWriter.WriteStartElement("lastBlockSize");
            textWriter.WriteString(this.lastBlockSize.ToString());
            textWriter.WriteEndElement();
            textWriter.WriteEndElement();
            textWriter.WriteEndElement();
            textWriter.Flush();
        }

	    /// <summary>
	    /// Compares entries pairwise by index, so two sets holding the same entries in a different
	    /// order are not equal.
	    /// </summary>
	    public bool IsEqual(RemoteCheckSums checksums)
	    {
	        bool isEqual = true;

            if(checksums == null)
            {
                return false;
            }

            if (checksums.Count != this.Count)
            {
                return false;
            }

            for (int i = 0; i < checksums.Count; i++)
            {
                if (!checksums.checkSums[i].IsEqual((this.checkSums[i])))
                {
                    isEqual = false;
                }

            }
        	return isEqual;
	    }

		public int HashFromList(int index)
		{
			return hashList[index];
		}

        /// <summary>
        /// Returns the first index that carries the given hash, widened to long, or long.MinValue
        /// when no entry has that hash.
        /// </summary>
        public long HashFromTable(int key)
        {
            if(this.hashTable.Contains(key))
            {
                return (int)this.hashTable[key];
            }

            return long.MinValue;
        }

        public IEnumerator GetEnumerator()
		{
			return checkSums.GetEnumerator();
		}
	}
}
