using VelroLix.FlashRewrittenClassStructure.helpers;
using VelroLix.FlashRewrittenClassStructure.net.sockets.events;
using VelroLix.FlashRewrittenClassStructure.utils;
using UnityEngine;

namespace VelroLix
{
    /// <summary>
    /// Keeps only the given logger.
    /// </summary>
    public sealed class graph
    {
        private ILogger _log;

        public graph(ILogger log)
        {
            _log = log;
        }
    }
}
