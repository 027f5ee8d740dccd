/*
 * Gives other scripts read-only access to a help popup's serialized text label.
 */
using TMPro;
using UnityEngine;

namespace ZenbeRix.Mail.Scripts
{
	public class MailHelpViewBindings : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI text;

		public TextMeshProUGUI Text => text;
	}
}
