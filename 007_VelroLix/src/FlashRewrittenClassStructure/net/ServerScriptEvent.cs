using FlashSubstitutes;
using net = VelroLix.FlashRewrittenClassStructure.net;
using System.Xml;

namespace VelroLix.FlashRewrittenClassStructure.net
{
    /// <summary>
    /// Carries script answer ids and their XML payload.
    /// </summary>
    public class ServerScriptEvent : FlashSubstitutes.flash.events.FlashEvent
    {
        public FlashArray Ids;
        public XmlNode Data;
    }
}
