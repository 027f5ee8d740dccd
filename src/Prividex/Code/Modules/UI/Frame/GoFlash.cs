/*
 * On WebGL it makes its button open game.php through Application.OpenURL; on any other platform
 * Start deactivates the button's own GameObject.
 */
using Prividex.Code.Common.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Frame
{
	internal class GoFlash : MonoBehaviour
	{
		[SerializeField]
		private Button goFlashButton;

		// Use this for initialization
		void Start()
		{
			if(Application.platform == RuntimePlatform.WebGLPlayer)
			{
				goFlashButton.onClick.AddListener(() => Application.OpenURL("game.php"));
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}
}
