/*
 * Fades a grid object's alpha by its x-y distance from the hero view on each fast update. Objects
 * reporting IsAlwaysShowable get their default alpha, those reporting IsRazmap are left untouched,
 * and nothing changes while no hero exists or the editor flag is set. The visible radius comes
 * from a screen diagonal scaled by a configurable appearance distance.
 */
using UnityEngine;

namespace VelroLix
{
	public class FastUpdatableGridObjectVisibilityController : FastUpdatableMonoBehaviour
	{
		private const float _terminatorLineWidth = .02f;
		private const float _aspectRatio = 1.8389316f;

		#region SerializedData

		[SerializeField] private FastUpdatableGridObjectBase _fastUpdatableGridObjectBase;
		[SerializeField] private IActorViewReactiveStatefulValue _heroView;
		[SerializeField] private FloatValue _appearanceDistance;
		[SerializeField] private BoolReactiveStatefulValue _isEditor;
		[SerializeField] private bool _debug;

		#endregion

		#region Public

		private void Start()
		{
			_alwaysShowableCache = _fastUpdatableGridObjectBase.GetComponent<IAlwaysShowable>();
		}

		#endregion

		#region Private

		private IAlwaysShowable _alwaysShowableCache;

		protected override void FastUpdate()
		{
			if(_heroView.Value == null) return;
			if (_alwaysShowableCache != null)
			{
				if (_alwaysShowableCache.IsRazmap) return;
				if (_alwaysShowableCache.IsAlwaysShowable)
				{
					_fastUpdatableGridObjectBase.SetAlpha(_fastUpdatableGridObjectBase.DefaultAlpha);
					return;
				}
			}

			if (_isEditor.Value) return;
			// halfScreen is 0.625 of this diagonal, computed with the height scaled by
			// _aspectRatio, and farestSightDistance is halfScreen times the appearance value.
			float corner = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height * _aspectRatio * _aspectRatio);
			float halfScreen = corner * .5f * 1.25f;
			float farestSightDistance = halfScreen * _appearanceDistance.Value;
			Vector3 ourLocalPos = transform.localPosition;
			Vector3 heroLocalPos = _heroView.Value.GetLocalPosition();
			// Dropping z makes the distance use only x and y.
			ourLocalPos = new Vector3(ourLocalPos.x, ourLocalPos.y, 0);
			heroLocalPos = new Vector3(heroLocalPos.x, heroLocalPos.y, 0);
			float distance = Vector3.Distance(ourLocalPos, heroLocalPos);

			if (_debug) Debug.LogError($"ourLocalPos = {ourLocalPos}, heroLocalPos = {heroLocalPos}, distance = {distance}, farestSightDistance = {farestSightDistance} (halfScreen = {halfScreen}, _appearanceDistance = {_appearanceDistance.Value}), _terminatorLineWidth = {_terminatorLineWidth}, Screen.width = {Screen.width}, Screen.height = {Screen.height}");
			// Alpha is 1 up to farestSightDistance, then falls linearly to 0 over halfScreen times
			// 0.02; e.g. halfScreen 1000 and reach 500 give alpha 0.5 at distance 510 and 0 from
			// 520 on, since Lerp clamps.
			_fastUpdatableGridObjectBase.SetAlpha(distance == 0 ? 1: farestSightDistance / distance >= 1 ? 1 : Mathf.Lerp(1, 0, (distance - farestSightDistance) / halfScreen / _terminatorLineWidth));
		}

		#endregion
	}
}
