/*
 * Gives Windows releases integer codes; Unknown is zero, the enum's default value.
 */
namespace Utility
{
    internal enum WinOs
    {
        Unknown         = 0,
        /// <summary>
        /// Declared in descending code order, so comparisons use codes, not declaration position.
        /// </summary>
        Win7            = 611,
        WinServer2008R2 = 610,
        WinServer2008   = 601,
        WinVista        = 600,
        WinServer2003R2 = 522,
        WinServer2003   = 521,
        WinXP64         = 520,
        WinXP           = 510,
        Win2000         = 500
    }
}
