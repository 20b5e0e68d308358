using System.Collections.Generic;

using GarneVio.Client.Shared.SystemCore.Enums;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Business.Common
{
    public class AccountValidator
    {
        private static List<FullOSVersion> osRestrictedForWorkstationAccount = new List<FullOSVersion>
                                                                                   {
                                                                                       FullOSVersion.Windows2003Workstation,
                                                                                       FullOSVersion.Windows2003Professional,
                                                                                       FullOSVersion.Windows2008Professional,
                                                                                       FullOSVersion.Windows2008Profession,
                                                                                       FullOSVersion.Windows7Home,
                                                                                       FullOSVersion.WindowsXPProfessional,
                                                                                       FullOSVersion.WindowsXPHomeEdition,
                                                                                       FullOSVersion.WindowsVistaUltimate,
                                                                                       FullOSVersion.Windows2008R2Professional, 
                                                                                       FullOSVersion.Windows2008R2Profession,
                                                                                   };
        /// <summary>
        /// At first we provide a workaround when we can have a possibility to provide 
        /// a workstation account (daily admin account) on workstation OS. 
        /// So that we block when we want to use workstation account on server type OS
        /// </summary>
        /// <param name="accountInfo"></param>
        /// <returns></returns>
        public static bool IsAccountAllowedUnderCurrentWindowds(AccountInfo accountInfo)
        {
            if (accountInfo.userProfile == UserProfileTypes.Workstation)
            {
                if (osRestrictedForWorkstationAccount.Contains(Win32Helper.FullOsVersion))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
