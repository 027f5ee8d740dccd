/*
 * Security error event whose constructor passes all arguments to the base. By default it bubbles,
 * is not cancelable and has empty text.
 */
using FlashSubstitutes.flash.events;

namespace VelroLix
{
	public class FlashSecurityErrorEvent : FlashErrorEvent
	{
		public new const string SecurityError = "securityError";

		
		public FlashSecurityErrorEvent(string type, bool bubbles = true, bool cancelable = false, string text = "") : base (type, bubbles, cancelable, text)
		{
		}
	}
}
