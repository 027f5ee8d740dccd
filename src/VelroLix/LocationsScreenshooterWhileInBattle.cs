/*
 * Shows a full-screen screenshot in place of the location during battle when the user setting to
 * unload locations in battle is on. Entering Battle or EvolutionTrainingBattle captures the screen
 * into a sprite on the image. Any other state hides the image and frees the sprite and texture.
 * Both subscriptions are tied to this object's lifetime, and OnDestroy frees whatever is still
 * held.
 */
using Prividex.Code.Common.EnumsAndConstants;
using SolroNex;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
    public class LocationsScreenshooterWhileInBattle : MonoBehaviour
	{
		[SerializeField] private BoolValue _unloadLocationsWhileInBattleUserSetting;
		[SerializeField] private GameStateReactiveStatefulValue _gameStates;
		[SerializeField] private Image _screenshootImage;
		[SerializeField] private RectTransform _scaledLocParent;

		private Sprite _screenshootSprite;

		private void Start()
		{
			_gameStates.ReactiveValue.Where(s => s != GameStates.Battle &&
			                                     s != GameStates.EvolutionTrainingBattle).Subscribe(_ =>
			{
				_screenshootImage.enabled = false;
				_screenshootImage.sprite = null;
				// The image's sprite is cleared first so it no longer references the sprite that
				// is about to be destroyed.
				ReleaseScreenshoot();
			}).AddTo(this);
			_gameStates.ReactiveValue.Where(s => s == GameStates.Battle ||
			                                     s == GameStates.EvolutionTrainingBattle).Subscribe(_ =>
			{
				if (!_unloadLocationsWhileInBattleUserSetting.Value)
					return;

				// Frees the previous capture before replacing it, so repeated battle states do not
				// leave textures behind.
				ReleaseScreenshoot();
				var screenshoot = Texture2DExtensions.MakeScreenshoot();
				_screenshootSprite = Sprite.Create(screenshoot, new Rect(Vector2.zero, new Vector2(screenshoot.width, screenshoot.height)), Vector2.zero);
				_screenshootImage.sprite = _screenshootSprite;
				_screenshootImage.enabled = true;
				_screenshootImage.Rect().sizeDelta = new Vector2(Screen.width, Screen.height);
				// Cancels the parent's scale so the image stays screen-sized. For example, a
				// parent x scale of 0.5 gives 2.
				var scale = 1f / _scaledLocParent.localScale.x;
				_screenshootImage.Rect().localScale = new Vector3(scale, scale, scale);
			}).AddTo(this);
		}

		private void OnDestroy()
		{
			ReleaseScreenshoot();
		}

		private void ReleaseScreenshoot()
		{
			if (_screenshootSprite == null)
				return;
			// Destroying a Sprite does not free its texture, so the texture is destroyed
			// explicitly before the sprite.
			Destroy(_screenshootSprite.texture);
			Destroy(_screenshootSprite);
			_screenshootSprite = null;
		}
	}
}
