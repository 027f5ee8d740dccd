/*
 * Tags a game object with the status code under which the main content shows it.
 */
using UnityEngine;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress
{
	internal class TowerAndFortressStatusCodeImplementation : MonoBehaviour
	{
		[SerializeField]
		internal TowerAndFortressStatusCodes StatusCode;
	}
}
