/*
 * Serializable wrapper over IUnifiedContainer for ICeEventsDataProvider that adds no members of
 * its own.
 */
using System;
using VelroLix;
using VelroLix.FlashRewrittenClassStructure.config;
using UnityEngine;

namespace VelroLix
{
    [Serializable]
    public class CeEventsDataProviderContainer : global::IUnifiedContainer<ICeEventsDataProvider>
    {

    }
}
