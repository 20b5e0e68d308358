/*
 * Parameterless void delegate, so handlers receive no data about the added item.
 */
namespace GarneVio.Business.Reporter
{
    public delegate void ReportItemAdded();
}
