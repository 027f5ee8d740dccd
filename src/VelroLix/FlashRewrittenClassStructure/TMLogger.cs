/*
 * ILogger whose error member forwards to Unity's Debug.LogError, while add and top do nothing. The
 * static instance property creates a TMLogger on first read, and its setter can swap in any other
 * ILogger. Callers of TMLogger.instance therefore get whatever logger was last set.
 */
namespace VelroLix.FlashRewrittenClassStructure
{
    using VelroLix.FlashRewrittenClassStructure.utils;
    using UnityEngine;
    using ILogger = VelroLix.FlashRewrittenClassStructure.utils.ILogger;

    // Usually singltone should implement interface. 
    // (We need this to toggle logging in dev and prod mode)
    public class TMLogger : ILogger
    {
        private static ILogger _instance;
        public static ILogger instance
        {
            get
            {
                if (_instance == null)
                    _instance = new TMLogger();
                return _instance;
            }
            // Setting null makes the next read create a fresh TMLogger.
            set
            {
                _instance = value;
            }
        }

        #region ILogger members

        void ILogger.error(string message) {
            Debug.LogError(message);
        }

        void ILogger.add(string s, uint color) {
        }

        void ILogger.top() {
        }
        #endregion
    } 
} 
