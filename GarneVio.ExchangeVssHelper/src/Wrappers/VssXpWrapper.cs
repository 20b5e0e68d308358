/*
 * Implements the shadow-copy interface by forwarding calls to one VSSHelper instance and returning
 * its status codes unchanged. A successful writer query copies the Exchange component details from
 * the helper's fields into a single metadata object. GetExchangeMetadata returns that same object
 * on every call, so it keeps its initial values until QueryWriters succeeds. The Exchange backup
 * reads the shadow volume names from a helper field after the call. Restore first logs whether its
 * two XML files exist, then hands over to the helper.
 */
using System;
using System.IO;

namespace GarneVio.ExchangeVssHelper.Wrappers
{
    public class VssXpWrapper : IVssWrapper
    {
        /// <summary>
        /// Does the snapshot work; several results are read back from its public fields after a
        /// call rather than returned.
        /// </summary>
        private GarneVio.VSSXP.VSSHelper helper;
        /// <summary>
        /// Created once here and only changed in place by QueryWriters, so a reference obtained
        /// earlier from GetExchangeMetadata sees later updates.
        /// </summary>
        private VssExchangeMetadata exchange_metadata;

        public VssXpWrapper()
        {
            helper = new GarneVio.VSSXP.VSSHelper();
            exchange_metadata = new VssExchangeMetadata();
        }

        public uint AddVolume(string volume)
        {
            return helper.AddVolume(volume);
        }

        public int CreateVSSCopy(string volume, ref int index, ref string vssVolume)
        {
            return helper.CreateVSSCopy(volume, ref index, ref vssVolume);
        }

        public uint CreateVssVolume()
        {
            return helper.CreateVssVolume();
        }

        public bool GetCurrentVolume(ref string originalVolume, ref string vssVolume)
        {
            return helper.GetCurrentVolume(ref originalVolume, ref vssVolume);
        }

        public bool NextVolume()
        {
            return helper.NextVolume();
        }

        public int ReleaseVSSCopy(int index)
        {
            return helper.ReleaseVSSCopy(index);
        }

        public int ReleaseVSSCopy(int index, bool success)
        {
            return helper.ReleaseVSSCopy(index, success);
        }

        public uint ReleaseVssVolume(bool success)
        {
            return helper.ReleaseVssVolume(success);
        }

        public void Reset()
        {
            helper.Reset();
        }

        public VssExchangeMetadata GetExchangeMetadata()
        {
            return exchange_metadata;
        }

        public int QueryWriters(out string[] writers)
        {
            int writer_count = 0;
            int result = helper.QueryWriters(ref writer_count);

            // Writer names are copied even when the query failed, unlike the component metadata
            // below.
            writers = helper.writers;

            // A nonzero result leaves the earlier metadata untouched, so a failed query after a
            // successful one keeps the older component lists.
            if (result == 0)
            {
                exchange_metadata.component_captions = helper.exch_comp_caption;
                exchange_metadata.component_names = helper.exch_comp_name;
                exchange_metadata.component_fullpaths = helper.exch_comp_fullpath;
                exchange_metadata.component_logicalpaths = helper.exch_comp_logicpath;
                exchange_metadata.n_components = helper.n_exch_components;
                exchange_metadata.component_affected_volumes = helper.exch_comp_affected_volumes;
                exchange_metadata.component_affected_paths = helper.exch_comp_affected_paths;
            }

            return result;
        }

        public UInt32 CreateVssExchangeCopy(string volume, ref int index, out string[] vssVolumes, VSS_BACKUP_TYPE backupType, string backupComponentsXMLFilename, string writerMetadataXMLFilename)
        {
            string tempVolume = "";
            // The backup type goes over as its integer value, for example VSS_BT_FULL as 1. The
            // single volume written to tempVolume is discarded, and the caller gets the helper's
            // shadow_volumes array instead.
            UInt32 hresult = helper.CreateVssExchangeCopy(volume, ref index, ref tempVolume, (int)backupType, backupComponentsXMLFilename, writerMetadataXMLFilename);
            vssVolumes = helper.shadow_volumes;
            // No volumes in use so we don't need that info... yet at least :)
            return hresult;
        }

        public UInt32 VssExchangeRestore(out int index, string backupComponentsXml, string writerMetadataXml, out string volume)
        {
            // Passed by ref as -1, so index stays -1 if the helper does not set it.
            index = -1;
            Console.WriteLine("Restore writermetadata file=" + writerMetadataXml);
            Console.WriteLine("Restore backupcomponents file=" + backupComponentsXml);

            // This check only writes a message; restore goes on to the helper whether or not the
            // files exist.
            if (writerMetadataXml != null && writerMetadataXml.Length > 0 && File.Exists(writerMetadataXml) &&
                backupComponentsXml != null && backupComponentsXml.Length > 0 && File.Exists(backupComponentsXml))
            {
                Console.WriteLine("Restore files exist");
            }
            else
            {
                Console.WriteLine("Restore files missing");
            }
            // volume is passed to the helper by value, so the caller always receives an empty
            // string.
            volume = string.Empty;
            return helper.VssExchangeRestore(ref index, backupComponentsXml, writerMetadataXml, volume);
        }

        public UInt32 VssExchangePostRestore(int index)
        {
            return helper.VssExchangePostRestore(index);
        }

    }
}
