/*
 * Hover target that decides from a ray and its hit whether the mouse is over it, exposing over and
 * not-over actions.
 */
using UnityEngine;

namespace VelroLix
{
	public interface ISpriteRendererMouseOverListener
	{
		bool IsInteractable { get; }
		System.Action OnOver { get; }
		System.Action OnNotOver { get; }
		Transform Transform { get; }

		bool CheckMouseOver(Ray ray, RaycastHit raycastHit);
	}
}
