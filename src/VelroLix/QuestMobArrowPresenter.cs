/*
 * Places a marker prefab above every shown actor graphic whose Art equals the target mob art,
 * keyed by actor view. New graphics add a marker and removed graphics destroy theirs. Adding an
 * alpha entry sets that marker's sprite transparency. When the target art changes, all markers are
 * destroyed and rebuilt from the graphics currently shown.
 */
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace VelroLix
{
	public class QuestMobArrowPresenter : MonoBehaviour
	{
		[SerializeField] private MyGrid _grid;
		[SerializeField] private IActorViewLoadableGraphicReactiveDictionaryValue _showedGraphics;
		[SerializeField] private IActorViewFloatReactiveDictionaryValue _showedGraphicsAlphas;
		[SerializeField] private IntReactiveStatefulValue _targetMobArt;
		[SerializeField] private GameObject _arrowPrefab;

		/// <summary>
		/// One marker per actor view. A view has an entry only while its marker exists.
		/// </summary>
		private Dictionary<IActorView, GameObject> _showedArrows = new Dictionary<IActorView, GameObject>();

		private void Start()
		{
			// The filter compares against the target art at the moment each graphic is added.
			_showedGraphics.Value.ObserveAdd().Where(g => g.Key.Art == _targetMobArt.Value).Subscribe(graphicAdded);
			_showedGraphics.Value.ObserveRemove().Subscribe(graphicRemoved);

			// Only newly added alpha entries are observed, and they are filtered to the current
			// target art.
			_showedGraphicsAlphas.Value.ObserveAdd().Where(g => g.Key.Art == _targetMobArt.Value).Subscribe(onAlphaChanged);

			_targetMobArt.ReactiveValue.Subscribe(newArt =>
				{
					// Tuple deconstruction of each KeyValuePair, using only the marker object.
					foreach (var (_, gameObject) in _showedArrows)
						Destroy(gameObject);
					
					_showedArrows.Clear();
					foreach (var (view, graphic) in _showedGraphics.Value)
					{
						if (view.Art == newArt)
							graphicAdded(new DictionaryAddEvent<IActorView, LoadableGraphic>(view, graphic));
					}
				});
		}

		private void graphicAdded(DictionaryAddEvent<IActorView, LoadableGraphic> addEvent)
		{
			// A view that already has a marker is skipped, so duplicate add events create no
			// second marker.
			if (!_showedArrows.ContainsKey(addEvent.Key))
			{
				var mob = addEvent.Key;
				var graphic = addEvent.Value;

				var arrow = Instantiate(_arrowPrefab);
				_grid.PlaceOnGrid(mob.GetGlobalGridPosition(), arrow.transform);
				arrow.transform.SetLocalDefaults();
				arrow.SetActive(true);
				
				// Raises the marker by the area height of the first bit of the first sequence of
				// the first scene, placing it above the graphic.
				arrow.transform.localPosition += Vector3.up * graphic.Scenes[0].Sequences[0].Bits[0].Area.Height;;

				_showedArrows.Add(mob, arrow);
			}
		}
		
		private void graphicRemoved(DictionaryRemoveEvent<IActorView, LoadableGraphic> removeEvent)
		{
			// Removals for views without a marker are ignored.
			if (!_showedArrows.ContainsKey(removeEvent.Key)) return;

			var arrow = _showedArrows[removeEvent.Key];
			_showedArrows.Remove(removeEvent.Key);
			Destroy(arrow);
		}

		private void onAlphaChanged(DictionaryAddEvent<IActorView, float> addEvent)
		{
			if (!_showedArrows.ContainsKey(addEvent.Key)) return;
			
			var arrow = _showedArrows[addEvent.Key];
			var arrowSprite=arrow.GetComponentInChildren<SpriteRenderer>();
			// Tints the marker white, with the added alpha value as its transparency.
			arrowSprite.color = new Color(1,1,1,addEvent.Value);
		}
	}
}
