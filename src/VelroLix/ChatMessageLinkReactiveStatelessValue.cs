/*
 * Asset whose ReactiveValue ChatLinksProcessor subscribes to for chat link clicks, which open
 * menus, pages and dialogs.
 */
using UnityEngine;
using VelroLix.Markup;
namespace VelroLix
{
	[CreateAssetMenu(fileName = "ChatMessageLinkReactiveStatelessValue", menuName = "TMagic/Values/Reactive Stateless/ChatMessageLinkReactiveStatelessValue", order = 0)]
	public class ChatMessageLinkReactiveStatelessValue : ReactiveStatelessValueBase<MarkupLinkBase>
	{}
}
