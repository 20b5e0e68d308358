/*
 * Declares a read-only contract that reports the client's language as a ClientLanguageType value.
 */
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Resources.Interfaces
{
    public interface IClientCulture
    {
        ClientLanguageType Language { get; }
    }
}
