/*
 * Contract offering two entry points for showing monster info: by battle-monster id or by
 * monster-type id.
 */
namespace Prividex.Code.Modules.UI.MonsterInfo.Abstractions
{
    public interface IMonsterInfo
    {
        void ShowByBattleMonsterId(int battleMonsterId);
        void ShowByMonsterTypeId(int monsterTypeId);
    }
}
