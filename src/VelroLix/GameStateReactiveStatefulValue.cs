/*
 * Editor-creatable asset holding a GameStates value that subscribers observe for changes, reset to
 * its default state on Awake.
 */
namespace VelroLix
{
    using UnityEngine;
    using Prividex.Code.Common.EnumsAndConstants;

    [CreateAssetMenu(fileName = "GameStateReactiveStatefulValue", menuName = "ElteDex/Values/Simple/Prividex/GameStateReactiveStatefulValue")]
    public class GameStateReactiveStatefulValue : ReactiveStatefulValueBase<GameStates>
    {
        
    }
}
