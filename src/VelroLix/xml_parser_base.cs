/*
 * Base class for XML parsers that holds two error-code constants and config and logger references.
 * Its explicit Dispose logs through the logger and then releases both references, so cLog has to
 * be set before disposal.
 */
namespace VelroLix
{
    public class xml_parser_base : System.IDisposable
    {
        public const int ErParseError = 100;
        public const int ErInvalidData = 200;

        protected VelroLix.FlashRewrittenClassStructure.Iapp_conf Cfg;
        protected VelroLix.FlashRewrittenClassStructure.utils.ILogger cLog;

        #region IDisposable Members

        void System.IDisposable.Dispose()
        {
            cLog.add("xml_parser_base:destroy");
            cLog = null;
            Cfg = null;
        }
        #endregion
    }
}
