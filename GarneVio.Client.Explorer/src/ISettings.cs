/*
 * Read-only settings an implementer supplies: the user's profile type from the web service
 * reference, plus switches for Exchange, MAPI, SQL and domain-controller features.
 */
using System;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Client.Explorer
{
    public interface ISettings
    {
      UserProfileTypes UserProfile
      {
        get;
      }

        Boolean ActivateExchange
        {
            get;
        }

        Boolean ActivateMAPI
        {
            get;
        }

        bool IsDomainController
        {
            get;
        }

        bool ActivateSQL
        {
            get;
        }

    }
}
