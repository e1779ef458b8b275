/*
 * Whether a synced element is to be created or deleted.
 */
namespace RaldaLia.ModelExporter.HardCore.CloudAPI.Data
{
    public enum SyncAction
    {
        Create,
        Delete
    }
}
