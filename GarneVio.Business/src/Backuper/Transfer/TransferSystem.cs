/*
 * Uploads a file to the server as a sequence of blocks through UploadFileWithByteInformation;
 * PatchingSystem reuses the same bookkeeping to write the blocks into a local patch file instead.
 * InitializeSend resets the counters and sends the opening block, SendBlock and SkipBlock follow
 * for each block, and EndSend closes the file. Consecutive unchanged blocks reported through
 * SkipBlock are merged into one skip block without data, which lowers BlockCount. One FileBlock,
 * BlockToSend, is rewritten before every send, and BlockNumber holds the block number the server
 * last replied with.
 */
using System;
using static GarneVio.Business.Common.NotificationConstants;
using System.IO;
using System.ServiceModel;
using System.Threading;
using GarneVio.Business.Common;
using GarneVio.Client.Shared.IO;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Entities.Settings;
using GarneVio.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Business.Backuper.Patching;
using GarneVio.Service.Communication;
using IGarneVioService = GarneVio.GarneVioWebService.GarneVioServiceReference.IGarneVioService;
using File = System.IO.File;

namespace GarneVio.Business.Backuper.Transfer
{
    public class TransferSystem
    {
        #region Data

        /// <summary>
        /// Reused for every send. Each path overwrites the fields it needs before calling
        /// DoSendBlock; fields it does not touch keep the values of the previous send.
        /// </summary>
        protected internal readonly FileBlock BlockToSend = new FileBlock();
        /// <summary>
        /// Only consulted by IsReady.
        /// </summary>
        private ProtocolX ASender = new ProtocolX();
        private int blocksSkipped;
        private int blocksSend;
        protected int skipBlocksSend;
        private int blockNumber;
        /// <summary>
        /// Expected number of blocks in the stored file. It starts at the caller's guess and is
        /// adjusted as short blocks appear and skip runs are merged.
        /// </summary>
        protected internal int BlockCount { get; set; }

        /// <summary>
        /// Writes are ignored once EndSend has started, so the server's reply to the closing block
        /// does not overwrite the value. A value of -1 is accepted as the server's error code;
        /// anything lower throws TransferException.
        /// </summary>
        protected internal int BlockNumber
        {
            get { return this.blockNumber; }

            set
            {
                if (this.endSend == false)
                {
                    this.blockNumber = value;
                    if (this.blockNumber <= -2)
                    {
                        // -1 is error code
                        throw new TransferException();
                    }
                }
            }
        }

        public long BytesSkipped { get; protected set; }
        /// <summary>
        /// Full block size; a block shorter than this is treated as the last one.
        /// </summary>
        protected int bufferSize;
        public long BytesSend { get; private set; }
        /// <summary>
        /// Start and length of the pending run of skipped blocks not yet sent; blocksToSkip is 0
        /// when no run is pending.
        /// </summary>
        protected int firstSkipBlock;
        protected int blocksToSkip;
        /// <summary>
        /// Passed along unchanged in every block-uploaded notification.
        /// </summary>
        public object Data;

        #endregion

        #region Constructor

        public TransferSystem(int bufferSize)
        {
            // The notifier is named after the runtime type, so subclasses notify under their own
            // name.
            this.Subject = new Subject(this.GetType().ToString());
            this.bufferSize = bufferSize;
        }

        #endregion

        #region Functions

        internal readonly INotifier Subject;
        protected void NotifyBlockUploaded(int currentBlock, int totalBlocks, int blockSize, int ticks)
        {
            Subject.Notify("block-uploaded",
                           new BlockUploadedData(currentBlock, totalBlocks, blockSize, Data, ticks));
        }

        protected void NotifyBlockUploaded(int currentBlock, int totalBlocks, int blockSize)
        {
            Subject.Notify("block-uploaded",
                           new BlockUploadedData(currentBlock, totalBlocks, blockSize, Data));
        }

        /// <summary>
        /// Sends BlockToSend, retrying after failures, then adds the byte counts to the memento's
        /// bandwidth totals. When countFileSize is set it also raises a block-uploaded notification
        /// with the elapsed ticks.
        /// </summary>
        protected virtual void DoSendBlock(bool resume, bool countFileSize, BackupRestoreMemento information)
        {
            int ticks = Environment.TickCount;
            // On resume, the opening block carries a single space byte as its data instead of file
            // content.
            if (resume && this.BlockToSend.blockNumber == 0)
            {
                this.BlockToSend.Data = new[] { Convert.ToByte(' ') };
            }
            information.AdjustBandwidth();
            long OutBytes = 0;
            long blockNumberTmp = this.BlockToSend.blockNumber;
            // Allows up to seven attempts. After each failure i grows and the thread sleeps i
            // seconds (1, 2 … 6, 21 seconds in all); the seventh failure is rethrown.
            for (int i = 0; i <= 6;)
            {
                try
                {
                    // The third argument is true on resume, and on every retry, because the catch
                    // resets the block number to 0.
                    this.BlockNumber =
                        (int)
                        ((IGarneVioService)CommunicationService.Service).UploadFileWithByteInformation(out OutBytes, this.BlockToSend,
                                                                      (resume || (i > 0 && this.BlockToSend.blockNumber == 0)));
                    // After a retry sent as block 0, a reply one below the original block number
                    // restores that number and uploads the block again with the caller's resume
                    // flag. Any other reply is kept as it is.
                    if (i > 0 && this.BlockToSend.blockNumber == 0 && this.BlockNumber == blockNumberTmp - 1)
                    {
                        // overwrite first block at next try
                        this.BlockToSend.blockNumber = blockNumberTmp;
                        this.BlockNumber = (int)((IGarneVioService)CommunicationService.Service).UploadFileWithByteInformation(out OutBytes,
                                                                    this.BlockToSend, resume);
                    }
                    break;
                }
                catch (Exception)
                {
                    if (i < 6)
                    {
                        i++;
                        Thread.Sleep(1000 * i);
                        // Retries are sent as block 0; the original number stays in blockNumberTmp
                        // for the check after the next upload.
                        this.BlockToSend.blockNumber = 0;
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            information.Bandwidth_ByteSend += OutBytes;
            information.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("UploadFileWithByteInformation");
            ticks = Environment.TickCount - ticks;

            if (countFileSize)
            {
                // Piggyback blocks carry a negative block number and are reported with size 0.
                int blockSize = this.BlockToSend.blockNumber >= 0 ? this.BlockToSend.blockSize : 0;
                this.NotifyBlockUploaded(this.blockNumber, this.BlockCount, blockSize, ticks);
            }
        }

        /// <summary>
        /// Must be called first for each file. endSend is cleared before BlockNumber is set, since
        /// the setter ignores writes while endSend is true. Returns BlockNumber after the opening
        /// step: the server's reply in the base class, 0 in PatchingSystem, which sends nothing.
        /// </summary>
        public virtual int InitializeSend(string serverFileName, string skipFileName, int guessedBlockCount, bool resume, bool skip, BackupRestoreMemento information)
        {
            this.endSend = false;
            this.BlockNumber = 0;
            this.BlockCount = guessedBlockCount;
            this.blocksSkipped = 0;
            this.skipBlocksSend = 0;
            this.blocksSend = 0;
            this.DoInitializeSend(serverFileName, skipFileName, skip, resume, information);
            return this.BlockNumber;
        }

        /// <summary>
        /// Fills in the opening block as block 0 with the guessed count and the full buffer size,
        /// then sends it. Its Data is not set here, so unless resume replaces it, it holds what the
        /// previous send left.
        /// </summary>
        protected virtual void DoInitializeSend(string serverFileName, string skipFileName, bool skip, bool resume, BackupRestoreMemento information)
        {
            this.BlockToSend.fullName = serverFileName;
            this.BlockToSend.blockCount = this.BlockCount; //guessedBlockCount;
            this.BlockToSend.blockSize = this.bufferSize;
            this.BlockToSend.blockNumber = 0;

            this.DoSendBlock(resume, true, information);
        }

        public virtual void SendBlock(string serverFileName, byte[] content, long currentBlock, long guessedBlockCount, bool countFileSize, BackupRestoreMemento information)
        {
            this.SendBlock(serverFileName, content, currentBlock, guessedBlockCount, false, countFileSize, information);
        }

        /// <summary>
        /// Sends one block whose number and count come from the caller. Any pending skip run is
        /// sent first, so blocks reach the server in order. BytesSend counts the content only when
        /// countFileSize is true.
        /// </summary>
        public virtual void SendBlock(string serverFileName, byte[] content, long currentBlock, long guessedBlockCount, bool piggyback, bool countFileSize, BackupRestoreMemento information)
        {
            this.blocksSend++;
            if (countFileSize)
            {
                this.BytesSend += content.Length;
            }
            if (this.blocksToSkip > 0)
            {
                this.SendSkipBlock(this.bufferSize, information);
                this.BlockCount++;
            }

            // Bumped locally, but the base DoSendBlock replaces it with the server's reply; the
            // number actually sent is currentBlock.
            this.BlockNumber++;

            // this is what to send!
            this.BlockToSend.Data = content;
            this.BlockToSend.blockSize = content.Length;
            this.BlockToSend.blockNumber = currentBlock;

            this.BlockToSend.blockCount = guessedBlockCount;
            this.BlockToSend.fullName = serverFileName;
            // A piggyback block is sent with number and count -1, except checksum files, which
            // keep number 0.
            if (piggyback)
            {
                this.BlockToSend.blockCount = -1;
                this.BlockToSend.blockNumber = -1;
                if (this.IsCheckSum(this.BlockToSend.fullName))
                {
                    this.BlockToSend.blockNumber = 0;
                }
            }

            this.DoSendBlock(false, countFileSize, information);
        }

        /// <summary>
        /// True when the last extension is "pending" and the two characters before the last dot are
        /// "cs"; "file.cs.pending" yields "pending" and "cs". The &amp;&amp; stops before the
        /// second check when the suffix differs.
        /// </summary>
        private bool IsCheckSum(string serverFileName)
        {
            int lastIndexOfDot = serverFileName.LastIndexOf(".");
            return serverFileName.Substring(lastIndexOfDot + 1).Equals("pending") &&
                   serverFileName.Substring(lastIndexOfDot - 2, 2).Equals("cs");
        }

        /// <summary>
        /// Sends the next block in sequence, numbering it from BlockNumber and always counting its
        /// bytes. Any pending skip run is sent first.
        /// </summary>
        public virtual void SendBlock(byte[] content, BackupRestoreMemento information)
        {
            this.blocksSend++;
            this.BytesSend += content.Length;
            if (this.blocksToSkip > 0)
            {
                this.SendSkipBlock(this.bufferSize, information);
                this.BlockCount++;
            }

            // A short block adds one to BlockCount, the same rule SkipBlock applies to a short
            // skipped block.
            if (content.Length < this.bufferSize)
            {
                this.BlockCount++;
            }

            this.BlockNumber++;

            // this is what to send!
            this.BlockToSend.Data = content;
            this.BlockToSend.blockSize = content.Length;
            this.BlockToSend.blockNumber = this.BlockNumber;
            this.BlockToSend.blockCount = this.BlockCount;

            this.DoSendBlock(false, true, information);
        }

        public bool IsReady()
        {
            return this.ASender.IsReady();
        }

        /// <summary>
        /// Records one unchanged block. Full-size blocks collect into a run: a block numbered
        /// firstSkipBlock + blocksToSkip extends it, and a gap sends the old run and starts a new
        /// one. Skipping 5, 6, 7 and then 9 sends one skip block for 5–7 (3 × bufferSize bytes) and
        /// leaves 9 pending.
        /// </summary>
        public virtual void SkipBlock(int skipBlockNumber, int blockSize, BackupRestoreMemento information, bool zeroBytesLeft = false)
        {
            this.blocksSkipped++;
            // A short block, or zeroBytesLeft, ends the file. Any pending run is sent first, then
            // this block is sent at once as a one-block run with its real size.
            if ((blockSize < this.bufferSize) || zeroBytesLeft)
            {
                this.BlockCount++;
                if (this.blocksToSkip > 0)
                {
                    this.SendSkipBlock(this.bufferSize, information);
                    this.BlockCount++;
                }
                this.firstSkipBlock = skipBlockNumber;
                this.blocksToSkip = 1;
                this.SendSkipBlock(blockSize, information);
            }
            else
            {
                if (this.blocksToSkip > 0)
                {
                    if (skipBlockNumber == this.firstSkipBlock + this.blocksToSkip)
                    {
                        this.blocksToSkip++;
                        // A run is sent when it reaches its tenth block, so no skip block covers
                        // more than ten blocks.
                        if (this.blocksToSkip > 9)
                        {
                            this.SendSkipBlock(this.bufferSize, information);
                        }
                    }
                    else
                    {
                        this.SendSkipBlock(this.bufferSize, information);
                        this.firstSkipBlock = skipBlockNumber;
                        this.blocksToSkip = 1;
                    }
                }
                else
                {
                    this.firstSkipBlock = skipBlockNumber;
                    this.blocksToSkip = 1;
                }
            }
        }

        /// <summary>
        /// Sends the pending run as one block without data, blocksToSkip × blockSize in size.
        /// Merging N blocks into one lowers BlockCount by N − 1, so a run of 4 lowers it by 3.
        /// blocksToSkip is cleared only after the send returns.
        /// </summary>
        protected virtual void SendSkipBlock(int blockSize, BackupRestoreMemento information)
        {
            this.skipBlocksSend++;
            this.BlockNumber++;
            this.BytesSkipped += this.blocksToSkip * blockSize;
            this.BlockCount -= this.blocksToSkip - 1;
            this.BlockToSend.Data = null;
            this.BlockToSend.blockSize = this.blocksToSkip * blockSize;
            this.BlockToSend.blockNumber = this.BlockNumber;
            this.BlockToSend.blockCount = this.BlockCount;

            this.DoSendBlock(false, true, information);
            this.blocksToSkip = 0;
        }

        /// <summary>
        /// endSend is set before the closing send, so BlockNumber keeps its value instead of taking
        /// the server's reply.
        /// </summary>
        public virtual void EndSend(bool complete, BackupRestoreMemento information)
        {
            this.endSend = true;
            this.DoEndSend(complete, information);
        }

        private bool endSend;

        /// <summary>
        /// The closing block is numbered one past BlockNumber. An incomplete transfer sends it
        /// empty; a complete one keeps the data and size the last send left in BlockToSend.
        /// </summary>
        protected virtual void DoEndSend(bool complete, BackupRestoreMemento information)
        {
            if (complete == false)
            {
                this.BlockToSend.Data = null;
                this.BlockToSend.blockSize = 0;
            }
            this.BlockToSend.blockNumber = this.BlockNumber + 1;
            this.DoSendBlock(false, true, information);
        }

        #endregion
    }

    /// <summary>
    /// Writes blocks and skips into a local patch file in the temp directory instead of uploading
    /// them.
    /// </summary>
    public class PatchingSystem : TransferSystem, IDisposable
    {
        #region Fields

        /// <summary>
        /// Created in DoInitializeSend and disposed by DoEndSend or Dispose.
        /// </summary>
        private PatchWriter patchWriter;

        #endregion

        #region Properties

        /// <summary>
        /// Set once any data block is written; skips alone leave it false.
        /// </summary>
        public bool PatchContainsChanges { get; private set; }
        internal PatchFile PatchFile { get; private set; }
        /// <summary>
        /// Passes the first source block number and the block size of the run being skipped to the
        /// patch writer.
        /// </summary>
        protected internal readonly FileBlock blockToSkip = new FileBlock();

        #endregion
        public PatchingSystem(int bufferSize) : base(bufferSize)
        {
            this.PatchContainsChanges = false;
        }

        /// <summary>
        /// Finishes the patch file without contacting the server. It records where the block data
        /// ends, compresses the PatchFile header, and copies it into the patch stream, passing the
        /// stream's current position. It then writes the 8-byte end offset into the slot reserved
        /// at the start. The writer is disposed even if this fails; nothing happens if
        /// initialization never ran.
        /// </summary>
        protected override void DoEndSend(bool complete, BackupRestoreMemento information)
        {
            if (this.patchWriter != null)
            {
                try
                {
                    var patchEnd = this.patchWriter.patchStream.Position;
                    using (var content = new MemoryStream())
                    {
                        this.PatchFile.SaveHeader(content);
                        using (var compressedContent = new MemoryStream())
                        {
                            ZipLib.ZipHelper.ZipStream64(content, string.Empty, compressedContent, 5, 32768);
                            Streaming.CopyStreamData(compressedContent, this.patchWriter.patchStream, 0,
                                                     this.patchWriter.patchStream.Position, compressedContent.Length);
                        }
                    }
                    this.patchWriter.patchStream.Seek(0, SeekOrigin.Begin);
                    var bytes = BitConverter.GetBytes(patchEnd);
                    this.patchWriter.patchStream.Write(bytes, 0, bytes.Length);
                }
                finally
                {
                    this.patchWriter.Dispose();
                }
            }
        }

        /// <summary>
        /// Ignores the server file name and creates the patch file under a generated name in the
        /// temp directory, creating the directory if it is missing. No block is sent, so
        /// BlockNumber stays 0.
        /// </summary>
        protected override void DoInitializeSend(string serverFileName, string skipFileName, bool skip, bool resume, BackupRestoreMemento information)
        {
            // local path sending of patch files
            var patchFileTempName = BackupHelper.GetTemporaryFileName();
            if (!Directory.Exists(Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath))
                Directory.CreateDirectory(Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath);
            string tempFileFullName = Client.Shared.SystemCore.Win32.Win32Helper.MapPath(Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath, patchFileTempName);
            this.PatchFile = new PatchFile(tempFileFullName);
            this.patchWriter = new PatchWriter(this.PatchFile);
            // Reserves the first 8 bytes, the size of the long offset that DoEndSend writes there,
            // and positions the stream after them.
            this.patchWriter.patchStream.SetLength(8);
            this.patchWriter.patchStream.Seek(8, SeekOrigin.Begin);
        }

        /// <summary>
        /// Every base-class send path writes a data block here; only SendSkipBlock below passes
        /// skip true.
        /// </summary>
        protected override void DoSendBlock(bool resume, bool countFileSize, BackupRestoreMemento information)
        {
            this.DoSendBlock(resume, false, countFileSize, information);
        }

        protected void DoSendBlock(bool resume, bool skip, bool countFileSize, BackupRestoreMemento information)
        {
            var ticks = Environment.TickCount;
            if (skip)
            {
                // Records the skip at the current local BlockNumber, covering blockSize bytes from
                // the source block held in blockToSkip.
                this.patchWriter.SkipBlock(this.BlockNumber, this.BlockToSend.blockSize, (int)this.blockToSkip.blockNumber);
            }
            else
            {
                // Numbered by the local BlockNumber counter, not by BlockToSend.blockNumber, since
                // no server reply replaces the counter here.
                this.patchWriter.WriteBlock(this.BlockNumber, this.BlockToSend.Data);
                this.PatchContainsChanges = true;
            }
            ticks = Environment.TickCount - ticks;

            if (countFileSize)
            {
                this.NotifyBlockUploaded(this.BlockNumber, this.BlockCount, this.BlockToSend.blockSize, ticks);
            }
        }

        /// <summary>
        /// Disposes the writer and deletes the patch file, so the file must be used before Dispose
        /// is called.
        /// </summary>
        public void Dispose()
        {
            if (this.patchWriter != null)
                this.patchWriter.Dispose();

            if ((this.PatchFile != null) && (File.Exists(this.PatchFile.FileName)))
            {
                File.Delete(this.PatchFile.FileName);
            }
        }

        /// <summary>
        /// Keeps the base bookkeeping and also stores the run's start and the block size in
        /// blockToSkip. It then writes the run as a skip through the four-argument DoSendBlock.
        /// </summary>
        protected override void SendSkipBlock(int blockSize, BackupRestoreMemento information)
        {
            this.skipBlocksSend++;
            this.BlockNumber++;
            this.BytesSkipped += this.blocksToSkip * blockSize;
            this.BlockCount -= this.blocksToSkip - 1;
            this.BlockToSend.Data = null;
            this.BlockToSend.blockSize = this.blocksToSkip * blockSize;
            this.BlockToSend.blockNumber = this.BlockNumber;
            this.BlockToSend.blockCount = this.BlockCount;
            this.blockToSkip.blockNumber = firstSkipBlock;
            this.blockToSkip.blockSize = this.bufferSize;

            this.DoSendBlock(false, true, true, information);
            this.blocksToSkip = 0;
        }
    }
}
