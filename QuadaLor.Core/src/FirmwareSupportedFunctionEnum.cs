/*
 * Names firmware features that can be checked for, plus Unknown.
 */
namespace QuadaLor.Core
{
    public enum FirmwareSupportedFunctionEnum
    {
        SetHardwareConfig,
        Unknown,
        FirmwareUpdateV2,
        WakeUpEnabledKeepAlive
    }
}
