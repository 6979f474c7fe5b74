/*
 * Enumerations for date period, scanning mode and arrow direction; DateArrow uses -1, 0 and 1.
 */
namespace EltaLix
{
    public enum DateSelection
    {
        Daily,
        Weekly,
        Monthly
    }

    public enum ScanningTypes
    {
        DetectBarCodes = 1,
        DetectQrCodes = 2,
        DetectBadgeIds = 3
    }

    public enum DateArrow
    {
        Back = -1,
        Current = 0,
        Next = 1
    }
}
