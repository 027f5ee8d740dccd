/*
 * Contract for a locations viewport: a camera getter, a working flag, and start/stop events.
 */
namespace Prividex.Code.Modules.Locations.Viewport.Abstractions
{
    using System;
    using UnityEngine;
    
    public interface ILocationsViewport
    {
        bool IsWorking { get; }
        
        event Action OnWorkStarted;
        event Action OnWorkStopped;

        Camera GetCamera();
    }
}
