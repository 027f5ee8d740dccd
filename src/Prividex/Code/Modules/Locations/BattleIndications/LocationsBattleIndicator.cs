/*
 * Holds the ally and enemy id sets for one battle cell and reports their sizes as text through
 * UnityEvents. The owner calls Run before use, which creates the sets if needed and fires onRun.
 * The owner then edits the sets and calls UpdateTexts to push the counts. Shutdown empties the
 * sets and fires one of two events, which leaves the object ready to be run again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.Locations.BattleIndications
{
    internal class LocationsBattleIndicator : MonoBehaviour
    {
        [SerializeField] private UnityEvent onRun;
        [SerializeField] private UnityEvent onShutdownRegular;
        [SerializeField] private UnityEvent onShutdownAfterLocationsReset;
        [SerializeField] private UnityEvent<string> onUpdateAlliesCount;
        [SerializeField] private UnityEvent<string> onUpdateEnemiesCount;

        /// <summary>
        /// Hash sets keep each id once, so adding an id twice does not raise a count, and removing
        /// an absent id changes nothing.
        /// </summary>
        private HashSet<int> alliesIds;
        private HashSet<int> enemiesIds;
        
        internal void Run()
        {
            // A reused indicator keeps its existing sets, which Shutdown has already emptied.
            alliesIds ??= new HashSet<int>();
            enemiesIds ??= new HashSet<int>();
            
            onRun.Invoke();
        }

        /// <summary>
        /// Unity calls Start after the Run that follows instantiation, so the sets exist here and
        /// the initial counts can be shown.
        /// </summary>
        private void Start()
        {
            InnerUpdateTexts();
        }

        internal void UpdateTexts()
        {
            InnerUpdateTexts();
        }

        private void InnerUpdateTexts()
        {
            onUpdateAlliesCount.Invoke(alliesIds.Count.ToString());
            onUpdateEnemiesCount.Invoke(enemiesIds.Count.ToString());
        }
        
        internal void AddAlly(int id)
        {
            alliesIds.Add(id);
        }

        internal void AddEnemy(int id)
        {
            enemiesIds.Add(id);
        }

        internal void AddAllies(IEnumerable<int> ids)
        {
            foreach (var id in ids)
            {
                alliesIds.Add(id);
            }
        }

        internal void AddEnemies(IEnumerable<int> ids)
        {
            foreach (var id in ids)
            {
                enemiesIds.Add(id);
            }
        }

        internal void SubtractAllies(HashSet<int> ids)
        {
            foreach (var id in ids)
            {
                alliesIds.Remove(id);
            }
        }

        internal void SubtractEnemies(HashSet<int> ids)
        {
            foreach (var id in ids)
            {
                enemiesIds.Remove(id);
            }
        }

        internal void SetAllies(HashSet<int> ids)
        {
            // Copies the ids instead of keeping the caller's set, so later changes to either set
            // do not affect the other.
            alliesIds.Clear();
            foreach (var id in ids)
            {
                alliesIds.Add(id);
            }
        }

        internal void SetEnemies(HashSet<int> ids)
        {
            enemiesIds.Clear();
            foreach (var id in ids)
            {
                enemiesIds.Add(id);
            }
        }

        internal void Shutdown(bool isAfterLocationsReset)
        {
            alliesIds.Clear();
            enemiesIds.Clear();
            
            // The flag chooses which event fires, so the prefab can react differently to a full
            // reset than to a single indicator being removed.
            if (isAfterLocationsReset)
            {
                onShutdownAfterLocationsReset.Invoke();
            }
            else
            {
                onShutdownRegular.Invoke();
            }
        }
    }
}
