/*
 * Keeps a world-space pixel size up to date and scales transforms by it, so they keep a constant
 * size in screen pixels.
 */
using UniRx;
using UnityEngine;

namespace VelroLix
{
	public class PixelSizeFitter : MonoBehaviour
	{
		[SerializeField]
		private float _constant;

		[SerializeField]
		private FloatReactiveStatefulValue _pixelSize;

		[SerializeField]
		private Transform _transform;

		private void Start()
		{
			_pixelSize.ReactiveValue.Subscribe(onPixelSizeChange).AddTo(this);
		}

		private void onPixelSizeChange(float size)
		{
			// Scale is the configured constant times the world size of one pixel.
			_transform.localScale = Vector3.one * _constant * size;
		}
	}

	public class PixelSizeUpdated : MonoBehaviour
	{
		[SerializeField]
		Camera _camera;

		[SerializeField]
		FloatReactiveStatefulValue _pixelSize;

		private void Update()
		{
			// The visible height in world units is divided by the screen height rounded down to an
			// even number. For example, orthographic size 5 and a height of 1081 give 10 / 1080 ≈
			// 0.00926 world units per pixel.
			_pixelSize.Publish(_camera.orthographicSize * 2 / (Screen.height - (Screen.height % 2)));
		}

	}
}
