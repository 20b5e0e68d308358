/*
 * Shadow-copies every distinct volume named by the Exchange writer's components, through one
 * IVssWrapper (a VssXpWrapper) kept for the object's life. CreateExchangeBackup queries writers,
 * gathers the volumes, resets the wrapper, adds each volume and creates one copy set. The set id
 * it returns must later go to FinalizeExchangeBackup, which releases the set.
 */
using System.Collections;
using System.Collections.Generic;
using GarneVio.ExchangeVssHelper.Wrappers;

namespace GarneVio.ExchangeVssHelper
{
    public class ExchangeVssWrapper
    {
        private readonly IVssWrapper vss = new VssXpWrapper();

        /// <summary>Shadow-copies the volumes of the Exchange writer's components; maps each volume to its shadow copy.</summary>
        public bool CreateExchangeBackup(out int shadowCopySetId, out Hashtable mappedDrives, string backupComponentsXml, string writerMetadataXml, VSS_BACKUP_TYPE backupType)
        {
            // Still -1 if the method returns before the copy call, and FinalizeExchangeBackup
            // ignores negative ids.
            shadowCopySetId = -1;
            mappedDrives = new Hashtable();
            string[] writers;
            if (vss.QueryWriters(out writers) != 0) return false;

            var volumes = new List<string>();
            VssExchangeMetadata md = vss.GetExchangeMetadata();
            for (int i = 0; i < md.n_components; i++)
                if (!volumes.Contains(md.component_affected_volumes[i])) volumes.Add(md.component_affected_volumes[i]);
            if (volumes.Count == 0) return false;

            vss.Reset();
            foreach (string volume in volumes) vss.AddVolume(volume);
            string[] shadows;
            if (vss.CreateVssExchangeCopy(volumes[0], ref shadowCopySetId, out shadows, backupType, backupComponentsXml, writerMetadataXml) != 0 || shadows == null) return false;
            // Pairs by index, so volumes C:\ and D:\ with one shadow map only C:\.
            for (int i = 0; i < volumes.Count && i < shadows.Length; i++) mappedDrives[volumes[i]] = shadows[i];
            return true;
        }

        public void FinalizeExchangeBackup(int shadowCopySetId, bool success)
        {
            if (shadowCopySetId >= 0) vss.ReleaseVSSCopy(shadowCopySetId, success);
        }
    }
}
