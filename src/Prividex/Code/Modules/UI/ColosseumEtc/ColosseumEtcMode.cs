/*
 * Lists the modes of the ColosseumEtc feature, with Unset as zero.
 */
namespace Prividex.Code.Modules.UI.ColosseumEtc
{
    public enum ColosseumEtcMode
    {
        Unset = 0,
        Colosseum = 1,
        TowerOfDespair = 2,
        GrimbauldsFortress = 3,
        DarkVaults = 4
    }
}
