/*
 * Tells whether a configuration comes from a definition or was reconstructed.
 */
namespace RaptorData
{
    public enum ConfigurationTypeEnum
    {
        FromDefinition,
        Reconstructed
    }
}
