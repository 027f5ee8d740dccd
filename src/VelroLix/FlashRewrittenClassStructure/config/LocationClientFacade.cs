/*
 * getConfig casts the shared ConfigBase and throws InvalidCastException unless it is a
 * LocationClientConfig.
 */
using FlashSubstitutes.flash.display;
using VelroLix.FlashRewrittenClassStructure.utils;

namespace VelroLix.FlashRewrittenClassStructure.config {
	public class LocationClientFacade : FacadeBase {

		public LocationClientFacade (ConfigBase configBase, ILogger log) : base(configBase, log) {
		}

		public LocationClientConfig getConfig () {
			return (LocationClientConfig) _configBase;
		}
	}
}
