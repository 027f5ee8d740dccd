using System;
using UniRx;

namespace VelroLix
{
    /// <summary>
    /// The streams LocationSocketServer's handlers publish on (each cast to the Subject or ReactiveProperty it is),
    /// created with the asset.
    /// </summary>
    public partial class LocationSocketServer
    {
        public LocationSocketServer()
        {
            Initialized = new ReactiveProperty<bool>();
            ((ICaCommandsDataProvider) this).LocationIdMaps = new Subject<MapUpdateStruct>();
            ((ICaCommandsDataProvider) this).Maps = new Subject<Unit>();
        }
    }
}
