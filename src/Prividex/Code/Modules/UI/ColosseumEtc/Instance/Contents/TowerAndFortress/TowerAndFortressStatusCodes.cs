/*
 * Status codes numbered 0 (CoolingDown) through 4 (Finish), in declared order.
 */
namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress
{
    internal enum TowerAndFortressStatusCodes
    {
        CoolingDown = 0,
        Bidding,
        PreparingForCombat,
        Combat,
        Finish
    }
}
