/*
 * Gives callers the locobot actor prototype data. IsReady and OnReady tell them when the data is
 * available.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prividex.Code.Modules.Prototypes.Abstractions
{
    public interface IPrototypesDataProvider
    {
        List<LocobotActorPrototypeData> GetLocobotsActorsPrototypesDatas();

        event Action OnReady;
        bool IsReady { get; }
    }
}
