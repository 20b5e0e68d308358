/*
 * Result codes for a custom process run, with zero meaning success.
 */
namespace GarneVio.Client.Shared.SystemCore
{
    public enum CustomProcessResultCode
    {
        Success = 0,
        ParametersMiss,
        RuntimeError,
    }
}
