/*
 * Fades a fog overlay in and out with DOTween on a private material copy that OnAfterCreatedInPool
 * creates and assigns to the renderer; Roll and Lift use that copy, so they fail with a null
 * reference if the pool callback has not run. Roll starts fully transparent, fades in over one
 * second and then emits on OnRolled. Lift fades out over one second, either at once or after the
 * first signal of the given observable, and then runs the optional callback.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

namespace VelroLix
{
    public class SimpleFogOfWar : MonoBehaviour, IFogOfWar, IPoolObject
    {
        [SerializeField] MeshRenderer _renderer;
        [SerializeField] Material _materialPrototype;
        Material _cachedMaterial;

        /// <summary>
        /// Exposed as IObservable so outside code can only subscribe; Roll casts it back to Subject
        /// to emit.
        /// </summary>
        public IObservable<Unit> OnRolled { get; } = new Subject<Unit>();

        public void Lift(IObservable<Unit> readyToVisuallyDisappear = null, Action callback = null)
        {
            // Take(1) starts the fade on the first signal only, so later signals do not restart
            // it.
            if (readyToVisuallyDisappear != null)
                readyToVisuallyDisappear
                    .Take(1)
                    .Subscribe(_ => _cachedMaterial.DOFade(0, 1).OnComplete(() => { callback?.Invoke(); }));
            else
                _cachedMaterial.DOFade(0, 1).OnComplete(() => { callback?.Invoke(); });
        }

        public void Roll()
        {
            // make sure it's invisible on start, just if
            Color color = _cachedMaterial.color;
            color.a = 0;
            _cachedMaterial.color = color;

            // Fade-in FOW and invoke subject
            _cachedMaterial.DOFade(1, 1).OnComplete(() => ((Subject<Unit>)OnRolled).OnNext(Unit.Default));
        }

        public void OnBeforeExitPool()
        {
        }

        public void OnBeforeReturnToPool()
        {

        }

        public void OnAfterCreatedInPool()
        {
            // create clone to no modify material assets
            _cachedMaterial = Instantiate(_materialPrototype);
            _renderer.sharedMaterial = _cachedMaterial;
        }
    }
}
