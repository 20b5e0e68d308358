/*
 * Status values for a migration, numbered from 1 in declaration order.
 */
namespace GarneVio.Service.Business.BaasConversion
{
    public enum MigrationStatus
    {
        Imported = 1,
        Migrating,
        Cannot_migrate,
        Failed,
        Migrated,
        Confirmed
    }
}
