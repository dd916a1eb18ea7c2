/*
 * Where settings come from: project directory, receivers, last-used properties, or none.
 */
namespace RaptorData
{
    public enum SettingsSourceEnum
    {
        ProjectDirectory,
        Receivers,
        LastPropertiesUsed,
        None
    }
}
