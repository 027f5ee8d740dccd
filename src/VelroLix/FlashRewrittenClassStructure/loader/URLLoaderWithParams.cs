/*
 * A FlashURLLoader that also carries its URL and a params object, which dispose clears.
 */
namespace VelroLix.FlashRewrittenClassStructure.loader {
	using FlashSubstitutes;
	using FlashSubstitutes.flash.net;
	
	public class URLLoaderWithParams : FlashURLLoader {

        public string url;

		public void dispose()
		{
			this.@params = null;
		}

		internal object @params;
	}
}
