namespace GarneVio.Business.ExceptionHandling
{
    /// <summary>
    /// Windows Error Reporting of a fault; kept by ExceptionHandler on Windows 7 and not used further.
    /// </summary>
    internal class WERReportFault
    {
    }
}
