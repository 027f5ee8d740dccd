using System;
using VelroLix;
using VelroLix.FlashRewrittenClassStructure.config;
using VelroLix.FlashRewrittenClassStructure.net.packet_handlers;
using UnityEngine;

namespace VelroLix
{
    [Serializable]
    public class CeEventsDataProviderContainer : global::IUnifiedContainer<ICeEventsDataProvider>
    {

    }
}
