/*
 * Offers trade actions for the cheat system. Cancel and Accept forward to the trade hooks. Invite
 * only looks up actors and then logs an error.
 */
using System.Linq;
using UnityEngine;

namespace VelroLix
{
    public class TradeCheat : MonoBehaviour
    {
        [SerializeField] private ActorViewWrapperEnumerableValue _actors;
        [SerializeField] private Tradehooks _tradeHooks;

        public void Invite()
        {
            Debug.Log("Invite cheat is invoked!");
            // First throws if no actor is the hero, and the friend lookup below also throws if no
            // other actor shares the hero's race.
            var hero = _actors.Value.Where(w => w.IsHero).First();
            // Picks the same-race actor nearest the hero by grid distance, but the result is not
            // used.
            var friend = _actors.Value.Where(w => !w.IsHero && w.Race == hero.Race)
                .OrderBy(w => Vector2Int.Distance(w.GetGlobalGridPosition(), hero.GetGlobalGridPosition()))
                .First();
            Debug.LogError("This cheat is deprecated! Use chat command!!!");
        }

        public void Cancel()
        {
            Debug.Log("Cancel cheat is invoked!");
            _tradeHooks.WantToCancelTrade();
        }

        public void Accept()
        {
            Debug.Log("Accept cheat is invoked!");
            _tradeHooks.WantToAccetLastTradeInvite();
        }
    }
}
