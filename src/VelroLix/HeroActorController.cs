/*
 * Marks an actor as the hero and connects its movement to shared view position values.
 * ActorsService sets MapOffset and the two grid position holders, then calls Initialize.
 * Initialize hands them to the ActorMoveController, publishes the starting cell to both holders,
 * and subscribes so that every non-null view gets IsHero set. On return to the pool the references
 * are cleared, the component destroys itself and the subscription is disposed.
 */
using UnityEngine;
using System.Linq;
using System;
using UniRx;

namespace VelroLix
{
    public sealed class HeroActorController : MonoBehaviour, IPoolObject
    {
        public Vector3ReactiveStatefulValue MapOffset;
		[SerializeField] public Vector2IntValue _viewGridPosition;
		[SerializeField] public Vector2IntReactiveStatefulValue _reactiveViewGridPosition;

        public Vector2IntValue ViewGridPosition
        {
            get => _viewGridPosition;
            set
            {
                _viewGridPosition = value;
            }
        }

        public Vector2IntReactiveStatefulValue ReactiveViewGridPosition
        {
            get => _reactiveViewGridPosition;
            set
            {
                _reactiveViewGridPosition = value;
            }
        }

        private IDisposable _viewUpdaCT;

        public void Initialize()
        {
            var moveController = GetComponent<ActorMoveController>();
            moveController.ViewGlobalGridPosition = ViewGridPosition;
            moveController.ReactiveViewGlobalGridPosition = ReactiveViewGridPosition;
            moveController.MapOffset = MapOffset;
            ViewGridPosition?.Publish(moveController.StartingMovingPoint);
            ReactiveViewGridPosition?.Publish(moveController.StartingMovingPoint);
            // The ??= keeps a single subscription when Initialize runs more than once.
            _viewUpdaCT ??= GetComponent<ActorViewHolder>().View.Where(view => view != null).Subscribe(onViewChanged);
        }

        void IPoolObject.OnBeforeExitPool()
        {

        }

        void IPoolObject.OnBeforeReturnToPool()
        {
            var moveController = GetComponent<ActorMoveController>();
            moveController.ViewGlobalGridPosition = null;
            moveController.ReactiveViewGlobalGridPosition = null;
            moveController.MapOffset = null;
            // Unity's Destroy takes effect later in the frame, so the disposal below still runs.
            Destroy(this);
            _viewUpdaCT?.Dispose();
            _viewUpdaCT = null;
        }

        public void OnAfterCreatedInPool()
        {

        }

        private void onViewChanged(IActorView view)
        {
            var position = view.GetLocalPosition();
            view.IsHero = true;
        }
    }
}
