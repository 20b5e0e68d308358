/*
 * Decides whether an account may be used on the running Windows edition. An account whose profile
 * is Workstation is refused when the current full OS version, read from Win32Helper, appears in a
 * fixed list, and every other profile is always allowed. Two overloads apply the same rule, one to
 * the service-reference AccountInfo and one to the IAccountInfo entity.
 */
using System.Collections.Generic;

using GarneVio.Client.Shared.SystemCore.Enums;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Business.Common
{
    public class AccountValidator
    {
        /// <summary>
        /// Lookup set for the check; membership is tested with List.Contains, so the order of
        /// entries and any repeated entry do not change the result.
        /// </summary>
        private static List<FullOSVersion> osRestrictedForWorkstationAccount = new List<FullOSVersion>
                                                                                   {
                                                                                       FullOSVersion.Server2003,
                                                                                       FullOSVersion.Server2003R2,
                                                                                       FullOSVersion.Server2008,
                                                                                       FullOSVersion.Server2008,
                                                                                       FullOSVersion.Seven,
                                                                                       FullOSVersion.XpProfessional,
                                                                                       FullOSVersion.XpHome,
                                                                                       FullOSVersion.Vista,
                                                                                       FullOSVersion.Server2008R2, 
                                                                                       FullOSVersion.Server2008R2,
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
            // Only Workstation profiles are restricted; any other profile falls through to true.
            if (accountInfo.userProfile == UserProfileTypes.Workstation)
            {
                if (osRestrictedForWorkstationAccount.Contains(Win32Helper.FullOsVersion))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsAccountAllowedUnderCurrentWindowds(GarneVio.Entities.IAccountInfo accountInfo)
        {
            // Same rule as the overload above in one expression: true when the profile is not
            // Workstation or when the current OS is absent from the list.
            return accountInfo.UserProfile != UserProfileTypes.Workstation
                || !osRestrictedForWorkstationAccount.Contains(Win32Helper.FullOsVersion);
        }
    }
}
