/*
 * Test element that turns red and moves to the given rect when shown, and only turns white when
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

using VelroLix;

namespace VelroLix.Common.UI.OptimizedList.Test
{
	public class OptimizedListTestElement : MonoBehaviour
	{
		[SerializeField] Image _image;
		[SerializeField] RectTransform _rectTransform;

		public void Show(Rect rect)
		{
			_image.color = Color.red;
			_rectTransform.offsetMin = rect.position;
			_rectTransform.offsetMax = rect.position;
			_rectTransform.sizeDelta = rect.size;
		}
		public void Hide()
		{
			_image.color = Color.white;
		}
	}
}
