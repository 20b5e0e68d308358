/*
 * Block checksums for delta transfer: a weak sum pair reduced modulo WeakCSBasis plus an MD5
 * strong hash for each block. GetLocalCheckSums splits a stream into blocks and checksums each
 * one, while GetRemoteCheckSums fetches the server's list page by page. CompareRollingChecksum
 * hashes a rolling weak checksum to find candidate remote blocks in RemoteCheckSums, then confirms
 * a match with the weak value and finally the strong one. The static Subject is shared by every
 * caller and receives indexing progress.
 */
namespace GarneVio.Business.Backuper.CheckSum
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using Diagnostics.Interfaces;
    using GarneVio.Service.Communication;
    using GarneVio.GarneVioWebService.GarneVioServiceReference;
    using System.Runtime.CompilerServices;
    using Interfaces;
    using Resources;
    using KnownObjects;

    #endregion //Using Directives.

    public class ChecksumCounter
    {
        #region Static Fields
        /// <summary>
        /// Shared by all callers; when null, GetLocalCheckSums reports no progress.
        /// </summary>
        public static INotifier Subject;
        #endregion //Static Fields

        #region Static Functions
        #region Private Functions

        private static HashAlgorithm StrongChecksumAlgorithm()
        {
            return new MD5CryptoServiceProvider();
        }

        #endregion //Private Functions

        #region Public Functions
        /// <summary>
        /// a is the byte sum and b weights each byte by its distance from the end, both mod m,
        /// packed as a + b*m. Example {1,2} with a large m: a = 3, b = 2*1 + 1*2 = 4, so the result
        /// is 3 + 4m.
        /// </summary>
        public static long CalculateWeakChecksum(byte[] content)
        {
            long a = 0;
            long b = 0;

            long n = content.Length;
            long m = BackupConstants.WeakCSBasis;
            for (long i = 0; i < n; i++)
            {
                a = (a + content[i]) % m;
                b = (b + (n - i) * content[i]) % m;
            }
            long checksum = a + b * m;
            return checksum;
        }

        public static byte[] CalculateStrongChecksum(byte[] content)
        {
            using (HashAlgorithm sa = StrongChecksumAlgorithm())
                return sa.ComputeHash(content);
        }

        public static fileCheckSum CalculateChecksum(byte[] content)
        {
            return new fileCheckSum()
            {
                strongCS = CalculateStrongChecksum(content),
                weakCS = CalculateWeakChecksum(content)
            };
        }

        /// <summary>
        /// Slides the window by one byte while keeping the a + b*m layout: a' = a + add - remove
        /// and b' = b + a' - size*remove. Example: {1,2} is 3 + 4m; removing 1, adding 3 and size 2
        /// give a1 = 5 and a2 = 4 + 5 - 2 = 7, matching CalculateWeakChecksum of {2,3}.
        /// </summary>
        public static long CalculateRollingChecksum(long rollingChecksum, byte byteToRemove, byte byteToAdd, int bufferSize)
        {
            int chsBasis = BackupConstants.WeakCSBasis;
            // Adding chsBasis before the second modulo keeps the result in [0, chsBasis), because
            // C# % can return a negative value.
            int a1 = (int)(((rollingChecksum + byteToAdd - byteToRemove) % chsBasis + chsBasis) % chsBasis);
            int a2 = (int)(((rollingChecksum / chsBasis + a1 - bufferSize * byteToRemove) % chsBasis + chsBasis) % chsBasis);
            return a1 + a2 * chsBasis;
        }

        public static bool CompareFullChecksum(byte[] content, fileCheckSum remoteChecksum)
        {

            fileCheckSum localChecksum = CalculateChecksum(content);
            return CompareWeakChecksum(localChecksum.weakCS, remoteChecksum.weakCS) && CompareStrongChecksum(localChecksum.strongCS, remoteChecksum.strongCS);
        }

        public static bool CompareWeakChecksum(long localChecksum, long remoteChecksum)
        {
            return (localChecksum == remoteChecksum);
        }

        /// <summary>
        /// Arrays of different length are unequal; otherwise the bytes are compared in order and
        /// the loop stops at the first difference. Two empty arrays compare equal.
        /// </summary>
        public static bool CompareStrongChecksum(byte[] localChecksum, byte[] remoteChecksum)
        {
            bool result = localChecksum.Length == remoteChecksum.Length;

            if (result)
            {
                int i = 0;
                foreach (var item in localChecksum)
                {
                    result = item == remoteChecksum[i++];
                    if (!result)
                        break;
                }
            }
            return result;
        }
        /// <summary>
        /// Passing -1 turns off the block-distance filter.
        /// </summary>
        public static bool CompareRollingChecksum(byte[] content, long rollingChecksum, int offset, int bufferSize, RemoteCheckSums remoteChecksum, out int blockNumber)
        {
            return CompareRollingChecksum(content, rollingChecksum, offset, bufferSize, remoteChecksum, out blockNumber, -1);
        }
        /// <summary>
        /// HashFromTable gives long.MinValue when no remote block has this hash, and otherwise
        /// gives a list index; the loop walks forward while entries share the hash. With a guess,
        /// only blocks fewer than 10 away from it are considered. Block numbers start at 1, so 0
        /// means no match.
        /// </summary>
        public static bool CompareRollingChecksum(byte[] content, long rollingChecksum, int offset, int bufferSize, RemoteCheckSums remoteChecksum, out int blockNumber, int guessedSkipBlockNumber)
        {
            blockNumber = 0;
            int skipIndex = ComputeChecksumHash(rollingChecksum);
            long indexRCS = remoteChecksum.HashFromTable(skipIndex);

            if (indexRCS > long.MinValue)
            {
                int rsItemNumber = (int)indexRCS;
                int localBufferSize;
                byte[] localBuffer;
                byte[] localStrongChecksum = null;

                while (skipIndex == remoteChecksum.HashFromList(rsItemNumber))
                {
                    RemoteCheckSum rchskz = remoteChecksum[rsItemNumber];
                    if (-1 == guessedSkipBlockNumber || System.Math.Abs(rchskz.BlockNumber - guessedSkipBlockNumber) < 10)
                    {

                        if (CompareWeakChecksum(rollingChecksum, rchskz.CheckSum.weakCS))
                        {
                            // The local strong hash is computed once, on the first weak match, and
                            // then reused for the rest of the candidates.
                            if (null == localStrongChecksum)
                            {
                                // Copies min(bufferSize, content.Length) bytes starting at offset;
                                // Array.Copy throws if that range runs past the end of content.
                                localBufferSize = System.Math.Min(bufferSize, content.Length);
                                localBuffer = new byte[localBufferSize];
                                System.Array.Copy(content, offset, localBuffer, 0, localBufferSize);
                                localStrongChecksum = ChecksumCounter.CalculateStrongChecksum(localBuffer);
                            }

                            bool match = CompareStrongChecksum(localStrongChecksum, rchskz.CheckSum.strongCS);

                            if (match)
                            {
                                blockNumber = rchskz.BlockNumber;
                                break;
                            }
                        }
                    }

                    if (++rsItemNumber >= remoteChecksum.Count)
                        break;
                }
            } // else blockNumber == 0
            return (blockNumber > 0);
        }

        /// <summary>
        /// Page 1 supplies blockCount, and pages 2..blockCount are then fetched; the blockSize
        /// values are summed to size the flat result array.
        /// </summary>
        public static RemoteCheckSums GetRemoteCheckSums(string filePath, int bufferSize)
        {
            // get number of blocks
            fileCheckSumBlock fcsb = CommunicationService.Service.GetCheckSums(filePath, 1, bufferSize);
            long blockCount = fcsb.blockCount;
            long blockSize = fcsb.blockSize;

            fileCheckSumBlock[] list = new fileCheckSumBlock[blockCount];
            list[0] = fcsb;
            for (int i = 1; i < blockCount; i++)
            {
                list[i] = CommunicationService.Service.GetCheckSums(filePath, i + 1, bufferSize);
                blockSize += list[i].blockSize;
            }

            RemoteCheckSum[] result = new RemoteCheckSum[blockSize];
            int counter = 0;
            foreach (fileCheckSumBlock checkSumBlock in list)
            {
                foreach (fileCheckSum checkSum in checkSumBlock.fileCheckSums.CS)
                {
                    // The index is read before ++counter runs, so result[0] gets block number 1
                    // and the numbering continues across pages.
                    result[counter] = new RemoteCheckSum(checkSum, ++counter);
                }
            }
            return new RemoteCheckSums(result);
        }
        
        /// <summary>
        /// Reads from position 0 and restores the caller's position in finally, even after a
        /// failure. Example with bufferSize 40960: length 100000 gives 3 blocks (40960, 40960,
        /// 18080) with rest 18080; length 81920 also gives 3 blocks, the last one empty, with rest
        /// 0.
        /// </summary>
        public static RemoteCheckSums GetLocalCheckSums(BackupMemento myInfo, Stream stream, int bufferSize)
        {
            long streamInitialPosition = stream.Position;
            stream.Position = 0;
            long position, scaledProgress, lastReportedProgress = 0;
            const double N = 0.25;

            try
            {
                
                int blockSizeRest = (int)((stream.Length) % bufferSize);
                int blockCount = ((int)(stream.Length / bufferSize)) + 1;
                
                byte[] data = new byte[bufferSize];
                RemoteCheckSum[] localCheckSums = new RemoteCheckSum[blockCount];
                for (int i = 0; i < blockCount; i++)
                {
                    int bytesToRead = (int)System.Math.Min(bufferSize, stream.Length - stream.Position);

                    // Each block gets an array of exactly bytesToRead, so the last block's
                    // checksum covers only the remaining bytes.
                    data = new byte[bytesToRead];

                    if (stream.Read(data, 0, bytesToRead) != bytesToRead)
                        throw new System.IO.IOException(ResourceStrings.GetString("FILE_CHECKSUM_FAILED"));

                    if (null != Subject)
                    {
                        position = stream.Position;
                        // Progress equals position divided by (fraction read)^0.25, so it rises
                        // fastest early and reaches the stream length at the end. Example: with
                        // length 1000 and position 250 it reports about 353. Only increases are
                        // sent.
                        scaledProgress = (long)(position / System.Math.Pow(position / (double)stream.Length, N));
                        if (scaledProgress > lastReportedProgress)
                        {
                            lastReportedProgress = scaledProgress;
                            Subject.Notify("indexing-progress", lastReportedProgress);
                        }
                    }

                    fileCheckSum fcs = CalculateChecksum(data);
                    localCheckSums[i] = new RemoteCheckSum(fcs, i + 1);
                }
                return new RemoteCheckSums(localCheckSums, blockSizeRest);
            }
            finally
            {
                stream.Position = streamInitialPosition;
            }
        }
        
        /// <summary>
        /// For cs = a + b*m this gives (a + b) mod m; for example a = 3 and b = 4 give 7 when m
        /// &gt; 7.
        /// </summary>
        public static int ComputeChecksumHash(long cs)
        {
            int b = BackupConstants.WeakCSBasis;
            return (int)((cs / b + cs % b) % b);
        }

        #endregion //Public Functions

        #endregion //Static Functions
    }
}
