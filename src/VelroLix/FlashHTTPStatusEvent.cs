/*
 * Event carrying an HTTP response's status code, URL, headers and redirect flag, plus two
 * event-type name constants. The properties can only be set inside the class.
 */
using FlashSubstitutes.flash.events;
using FlashSubstitutes;

namespace VelroLix
{
	public class FlashHTTPStatusEvent : FlashEvent
	{
		public const string HttpResponseStatus = "httpResponseStatus";

		public const string HttpStatus = "httpStatus";

		public bool Redirected { get; private set; }

		public FlashArray ResponseHeaders { get; private set; }

		public string ResponseUrl { get; private set; }

		public int Status { get; private set; }

		public FlashHTTPStatusEvent()
		{
		}
	}
}
