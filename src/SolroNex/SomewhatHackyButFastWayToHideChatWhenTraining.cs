/*
 * Hides its own object by scaling it to zero at start and whenever the game state becomes
 * EvolutionTrainingBattle. On any other state it restores scale one, but only if the scale is
 * currently zero.
 */
using Prividex.Code.Common.EnumsAndConstants;
using UniRx;
using UnityEngine;

namespace SolroNex
{
    public class SomewhatHackyButFastWayToHideChatWhenTraining : MonoBehaviour
    {
        [SerializeField] 
        private VelroLix.GameStateReactiveStatefulValue _gameStates;

        private void Start()
        {
            transform.localScale = Vector3.zero;

            // AddTo(this) ties the subscription to this component's lifetime.
            _gameStates.ReactiveValue.Subscribe((state) =>
            {
                switch (state)
                {
                    case GameStates.EvolutionTrainingBattle:
                        transform.localScale = Vector3.zero;
                        break;
                    default:
                        // The zero check means a nonzero scale set elsewhere is left as it is
                        // rather than reset to one.
                        if(transform.localScale == Vector3.zero)
                            transform.localScale = Vector3.one;  
                        break;
                }
            }).AddTo(this);
        }
    }
}
