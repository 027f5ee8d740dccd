/*
 * Scriptable object asset holding a reactive stateful ChatChannelSettings value, created from the
 * editor's asset menu.
 */
using UnityEngine;
using UniRx;

namespace VelroLix.Chat {
    [CreateAssetMenu(fileName = "ChatChannelSettingsReactiveStatefulValue", menuName = "TMagic/Values/Reactive Stateful/ChatChannelSettingsReactiveStatefulValue", order = 0)]
    public class ChatChannelSettingsReactiveStatefulValue : ReactiveStatefulValueBase<ChatChannelSettings> { }
}
