/*
 * Serializable container type that binds IUnifiedContainer to ICaCommandsDataProvider and declares
 * no members of its own.
 */
using System;
using VelroLix;
using UnityEngine;

namespace VelroLix
{
    [Serializable]
    public class CaCommandsDataProviderContainer : global::IUnifiedContainer<ICaCommandsDataProvider>
    {

    }
}
