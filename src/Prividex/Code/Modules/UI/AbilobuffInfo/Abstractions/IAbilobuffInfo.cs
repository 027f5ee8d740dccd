/*
 * Declares a single-method contract for showing information about an ability by id.
 */
namespace Prividex.Code.Modules.UI.AbilobuffInfo.Abstractions
{
    public interface IAbilobuffInfo
    {
        void ShowAbilityInfo(long abilityId);
    }
}
