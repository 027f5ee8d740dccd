/*
 * Click target that decides from a ray and its hit whether it was clicked, exposing left- and
 * right-click actions.
 */
using UnityEngine;

namespace VelroLix
{
	public interface ISpriteRendererClicksListener
	{
		bool IsInteractable { get; }
		Transform Transform { get; }
		System.Action OnClick { get; }
		System.Action OnRightClick { get; }

		bool CheckClicking(Ray ray, RaycastHit raycastHit);
	}
}
