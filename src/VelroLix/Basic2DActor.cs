/*
 * Sprite actor view: alpha lives in the sprite renderer's color, Size scales a separate view root
 * rather than this transform, and Act only forwards direction and magnitude to a serialized event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace VelroLix
{
	public class Basic2DActor : FastUpdatableActorViewBase, IGridObject2D
	{
		#region SerializedData

		[SerializeField] private ActorMoveUnityEvent _onMove = new ActorMoveUnityEvent();
		[SerializeField] private SpriteRenderer _spriteRenderer;
		[SerializeField] private Transform _viewRoot;

		#endregion

		#region Public

		public SpriteRenderer SpriteRenderer => _spriteRenderer;
		public override float Alpha => _spriteRenderer.color.a;
		/// <summary>
		/// Replaces the whole color, so red, green and blue always become 1 and any tint on the
		/// renderer is lost.
		/// </summary>
		public override void SetAlpha(float alpha) => _spriteRenderer.color = new Color(1, 1, 1, alpha);
		public override float DefaultAlpha { get; set; }

		public override float Size
		{
			get => _size;
			set
			{
				if (_size == value) return;
				_viewRoot.transform.localScale = Vector3.one * value;
				_size = value;
			}
		}

		public override void Act(Vector3 direction, float magnitude)
		{
			_onMove?.Invoke(direction, magnitude);
		}

		#endregion

		#region Private

		private float _size;

		#endregion
	}
}
