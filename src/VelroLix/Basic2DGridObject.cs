/*
 * Static sprite grid object: alpha is kept in the sprite renderer's color and Size scales the view
 * root, leaving this transform's own scale to grid placement.
 */
using UnityEngine;

namespace VelroLix
{
	public class Basic2DGridObject : FastUpdatableGridObjectBase, IGridObject2D
	{
		#region SerializedData

		[SerializeField] private SpriteRenderer _spriteRenderer;
		[SerializeField] private Transform _viewRoot;

		#endregion

		#region Public

		public SpriteRenderer SpriteRenderer => _spriteRenderer;
		public override float Alpha => _spriteRenderer.color.a;
		public override void SetAlpha(float alpha) => _spriteRenderer.color = new Color(1,1,1, alpha);
		public override float DefaultAlpha { get; set; }

		public override float Size
		{
			get => _size;
			set
			{
				// _size starts at 0, so setting 0 before any other value leaves the view root
				// unscaled.
				if (_size == value) return;
				_viewRoot.transform.localScale = Vector3.one * value;
				_size = value;
			}
		}

		#endregion

		#region Private

		private float _size;

		#endregion
	}
}
