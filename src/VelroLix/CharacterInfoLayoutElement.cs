/*
 * Sets the vertical size of target RectTransforms and passes heights up a chain of parent
 * elements. SetHeight applies a height to every target, then makes the parent recompute its own
 * height from its children and call SetHeight in turn, so a change climbs to the root.
 */
using UnityEngine;

namespace VelroLix
{
	/// <summary>
	/// Параметры иерархии элементов: родитель / дети, имеющие размеры, вычисляемые по иерархии - через параметры детей
	/// </summary>
	public class CharacterInfoLayoutElement : MonoBehaviour
	{
		public float Height { get; private set; }
		[SerializeField] private bool _setUpOnStart = true;
		
		private void Start()
		{
			if (_setUpOnStart == false)
				return;
			// Set once SetHeight has run, so Start does not overwrite a height already pushed in
			// by a child or a caller.
			if (_alreadySetUp)
				return;
			// The start height is the sum of the targets' current heights.
			var height = 0f;
			for(var i = 0; i < _targetTransforms.Length; i++) height += _targetTransforms[i].sizeDelta.y;
			SetHeight(height);
		}
		
		[SerializeField] private bool _alreadySetUp = false;

		public void SetHeight(float value)
		{
			_alreadySetUp = true;
			Height = value;
            var name = this.name;
			setSizes(value);

			_parentElement?.updateLayout();
		}

		private void setSizes(float value)
		{
			for(var i = 0; i < _targetTransforms.Length; i++)
			{
				_targetTransforms[i].SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, value);
			}
		}

		/// <summary>
		/// Пересчитывает высоту родительского элемента с учетом размеров дочерних
		/// </summary>
		private void updateLayout()
		{
			var height = 0f;
			// Increment sums the child heights and any other type takes the largest: children of
			// 20 and 30 give 50 or 30.
			if (Type == CharacterInfoLayoutElementType.Increment)
			{
				for (int i = 0; i < _children.Length; i++) height += _children[i].Height;
			}
			else
			{
				for (int i = 0; i < _children.Length; i++)
					if (_children[i].Height > height)
						height = _children[i].Height;
			}
			SetHeight(height);
		}

		[SerializeField] CharacterInfoLayoutElementType Type;
		[SerializeField] CharacterInfoLayoutElement _parentElement;
		[SerializeField] CharacterInfoLayoutElement[] _children;
		[SerializeField] RectTransform[] _targetTransforms;
	}
}
