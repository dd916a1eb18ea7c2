/*
 * Tells whether a configuration came from its definition or was reconstructed.
 */
namespace QuadaLor.Core
{
    public enum ConfigurationTypeEnum
    {
        FromDefinition,
        Reconstructed
    }
}
