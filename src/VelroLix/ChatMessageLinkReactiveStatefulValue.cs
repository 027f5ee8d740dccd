/*
 * Asset whose ReactiveValue ChatLinksProcessor subscribes to for chat link hover events, driving
 * cursor and hint updates.
 */
using UnityEngine;
using VelroLix.Markup;
namespace VelroLix
{
	[CreateAssetMenu(fileName = "ChatMessageLinkReactiveStatefulValue", menuName = "TMagic/Values/Reactive Stateful/ChatMessageLinkReactiveStatefulValue", order = 0)]
	public class ChatMessageLinkReactiveStatefulValue : ReactiveStatefulValueBase<MarkupLinkBase>
	{}
}
