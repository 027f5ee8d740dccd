/*
 * Sealed class that only stores the logger passed to its constructor.
 */
using VelroLix.FlashRewrittenClassStructure.utils;
using UnityEngine;

namespace VelroLix
{
    public sealed class graph
    {
        private ILogger _log;

        public graph(ILogger log)
        {
            _log = log;
        }
    }
}
