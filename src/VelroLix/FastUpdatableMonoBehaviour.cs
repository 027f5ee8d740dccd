/*
 * Runs an overridable FastUpdate once per step of a UniRx micro coroutine on the main-thread
 * dispatcher, in the update, end-of-frame or fixed-update loop chosen by _fastUpdateType. OnEnable
 * starts one coroutine tied to a fresh Token, and OnDisable switches that token off so the
 * coroutine ends at its next step.
 */
using System.Collections;

namespace VelroLix
{
    public class FastUpdatableMonoBehaviour : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private UpdateType _fastUpdateType = UpdateType.Update;
        
        /// <summary>
        /// Null while disabled; each enable gets its own token, so a coroutine left from an earlier
        /// enable is never revived by a later one.
        /// </summary>
        private Token _currentToken;
        
        [System.Serializable]
        public enum UpdateType
        {
            Update,
            EndOfFrame,
            FixedUpdate
        }
        
        private sealed class Token
        {
            public bool IsEnabled = true;
        }

        /// <summary>
        /// An override must call this base method or no routine starts; _fastUpdateType is read
        /// only here, so a change takes effect at the next enable.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (_currentToken == null)
            {
                _currentToken = new Token();
                switch (_fastUpdateType)
                {
                    case UpdateType.Update:
                        UniRx.MainThreadDispatcher.StartUpdateMicroCoroutine(fastUpdateRoutine(_currentToken));
                        break;
                    case UpdateType.EndOfFrame:
                        UniRx.MainThreadDispatcher.StartEndOfFrameMicroCoroutine(fastUpdateRoutine(_currentToken));
                        break;
                    case UpdateType.FixedUpdate:
                        UniRx.MainThreadDispatcher.StartFixedUpdateMicroCoroutine(fastUpdateRoutine(_currentToken));
                        break;
                }
            }
        }

        private void OnDisable()
        {
            if (_currentToken != null)
            {
                _currentToken.IsEnabled = false;
                _currentToken = null;
            }
        }

        private IEnumerator fastUpdateRoutine(Token token)
        {
            // Yields once before the loop, so FastUpdate first runs one step after enabling.
            yield return null;
            while (token.IsEnabled)
            {
                FastUpdate();
                yield return null;
            }
        }

        protected virtual void FastUpdate()
        {
        }
    }
}
