/*
 * Declares a contract for reading an application version number and suffix, with a readiness flag
 * and event.
 */
using System;

namespace Prividex.Code.Modules.VersionControl.Abstractions
{
    public interface IVersionControl
    {
        public int ApplicationVersion { get; }
        
        public string ApplicationVersionSuffix { get; } 
    
        public event Action OnReady;
    
        public bool IsReady { get; }
    }
}
