/*
 * Collects file blocks in a list and counts them against a limit; IsReady reports whether fewer
 * blocks have been added than the maximum. The limit starts at zero, so IsReady is false until
 * SetMax is given a positive value.
 */
using System.Collections;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Interfaces;
using IGarneVioService = GarneVio.GarneVioWebService.GarneVioServiceReference.IGarneVioService;

namespace GarneVio.Business.Backuper.Transfer
{
    /// <summary>
    /// Protocol-X represents extended protocol of sending.
    /// It allows to optimize server communication cost by sending multiple blocks simultaneously.
    /// </summary>
    public class ProtocolX
    {
        #region Members

        private ArrayList blocks;
        private int currentBlock;
        private int maxBlocks;
        #endregion

        #region Construction & Finalization

        public ProtocolX()
        {
            this.blocks = new ArrayList();
            this.currentBlock = 0;
        }

        #endregion

        #region Methods

        public void SetMax(long i)
        {
            // The long is cast to int without a check, so values outside the int range are
            // truncated.
            this.maxBlocks = (int)i;
        }

        public bool IsReady()
        {
            return this.currentBlock < this.maxBlocks;
        }

        public void AddFileBlock(FileBlock block)
        {
            this.blocks.Add(block);
            this.currentBlock++;
        }
        #endregion
    }
}
