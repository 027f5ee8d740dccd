/*
 * Gives subclasses a logger and the shared ConfigBase they expose.
 */
using VelroLix.FlashRewrittenClassStructure.utils;

namespace VelroLix.FlashRewrittenClassStructure.config {
	public class FacadeBase {
		public ILogger Log;
		protected ConfigBase _configBase;

		public FacadeBase (ConfigBase configBase, ILogger log) {
			Log = log;
			_configBase = configBase;
		}
	}
}
