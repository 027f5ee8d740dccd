/*
 * Mouse-picking helpers for UI. One raycasts through the current EventSystem at the mouse position
 * and collects the components of a type from every hit. One scans a canvas's registered graphics
 * for the first graphic under the mouse that carries a component. One reads the sprite pixel under
 * the mouse for the first hit whose object has an Image with a sprite.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace VelroLix
{
	public static class UiExtensions
	{
		#region -------------------------------------       Mouse-related over objects      -------------------------------------

		public static T[] GetCollisionWithMouse<T>() where T : Component
		{
			return
				getCollisionWithMouse<T>()
				.Select(tuple => tuple.Item1)
				.ToArray();
		}
		/// <summary>
		/// Pairs each component with its hit, in raycast result order; an object with several
		/// matching components yields several entries.
		/// </summary>
		private static (T, RaycastResult)[] getCollisionWithMouse<T>()
		{
			var pointer = new PointerEventData(EventSystem.current);
			var raycastResults = new List<RaycastResult>();
			var pointerCoords = Input.mousePosition;
			pointer.position = pointerCoords;
			EventSystem.current.RaycastAll(pointer, raycastResults);

			return
				raycastResults
				.Aggregate(
					new List<(T, RaycastResult)>(),
					( list, hit ) =>
					{
						T[] comps = hit.gameObject.GetComponents<T>();
						for (int i = 0; i < comps.Length; i++)
						{
							list.Add( (comps[i], hit) );
						}

						return list;
					},
					list => list.ToArray()
				);
		}

		#endregion

		#region -------------------------------------       Canvas-based stuff      -------------------------------------

		public static T GetFocusedObjectOfType<T>(this Canvas canvas) where T : class
		{
			Camera camera = canvas.worldCamera;
			Vector3 screenPos = Input.mousePosition;
			IList<Graphic> graphics = GraphicRegistry.GetGraphicsForCanvas(canvas);

			// Graphics are checked in registry order and the first match wins; with no match, null
			// is returned.
			for (int i = 0; i < graphics.Count; i++)
			{
				RectTransform rt = graphics[i].rectTransform;
				if (RectTransformUtility.RectangleContainsScreenPoint(rt, screenPos, camera))
				{
					var component = graphics[i].GetComponent<T>();
					if (component != null)
					{
						return component;
					}
				}
			}

			return default;
		}

		public static bool GetImagePixelColorUnderMousePointerOfType<T>( out Color color, out T component )
		{
			color = default;
			component = default;

			var queryResult = getCollisionWithMouse<T>();
			for (int i = 0; i < queryResult.Length; i++)
			{
				( T comp, RaycastResult hit ) = queryResult[i];
				var image = ( comp as Component ).GetComponent<Image>();
				if (image == null || image.sprite == null) continue;

				Transform imageTransform = image.transform;
				Sprite sprite = image.sprite;
				Texture2D texture = sprite.texture;

				var hitPos = imageTransform.worldToLocalMatrix.MultiplyPoint3x4(hit.worldPosition);
				Rect spriteRect = sprite.rect;
				float pixelsPerUnit = sprite.pixelsPerUnit;
				float pivotX = sprite.pivot.x;
				float pivotY = sprite.pivot.y;
				// Local hit times pixels-per-unit plus pivot and rect offset gives the texture X;
				// Y is measured from the top. Example: ppu 100, pivot (50, 50), rect at (0, 0)
				// sized 100, texture height 256 and hit (0.1, 0.2) give x = 60 and y = 256 - 50 -
				// 20 = 186.
				int x = (int)(hitPos.x * pixelsPerUnit + pivotX + spriteRect.x);
				int y = (int)(texture.height - spriteRect.y - pivotY - hitPos.y * pixelsPerUnit);

				// An X outside the sprite rect ends the search with false instead of trying later
				// hits.
				if (!(x >= 0 && x >= spriteRect.x && x < Mathf.FloorToInt(spriteRect.xMax))) return false;

				if (y >= 0 && y >= (texture.height - spriteRect.y - spriteRect.height) &&
					y < Mathf.FloorToInt(texture.height - spriteRect.y))
				{
					// The range check uses top-down Y, but GetPixel counts from the bottom, so the
					// example reads row 50 + 20 = 70. GetPixel needs a readable texture.
					var yy = (int)(spriteRect.y + pivotY + hitPos.y * pixelsPerUnit);
					color = texture.GetPixel(x, yy); // доступ по координатам от BL угла текстуры!!!
					component = comp;
					return true;
				}
			}

			return false;
		}

		#endregion
	}
}
