/*
 * Serializable, memberless class implementing IUnifiedContainer for IPlayerInfo.
 */
using System;
using UnityEngine;

namespace VelroLix {
    [Serializable]
    public class PlayerInfoContainer : global::IUnifiedContainer<IPlayerInfo> {
    }
}
