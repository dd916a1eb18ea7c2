/*
 * Names three adjustable level kinds; Contrast takes the default value zero.
 */
namespace Talon
{
    public enum LevelAdjustmentTypeEnum
    {
        Contrast,
        TimeGainExponential,
        TimeGainLinear,
    }
}
