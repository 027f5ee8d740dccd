/*
 * Root descriptor data: the atlases whose sprites are looked up by name.
 */
using System;

namespace Prividex.Code.Modules.PvrSequence.Json
{
    [Serializable]
    class PvrDescriptor
    {
        public AtlasDescriptor[] Atlases;
    }
}
