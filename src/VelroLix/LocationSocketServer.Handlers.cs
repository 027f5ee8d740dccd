/*
 * Each handler views this server through one of its provider interfaces, takes the matching stream
 * and casts it to Subject to push into it. Every stream named here must therefore be backed by a
 * Subject; otherwise the as-cast yields null and the call throws NullReferenceException. Handshake
 * and CA answers go to ICaCommandsDataProvider streams, and script events go to
 * IServerDataProvider ones.
 */
using FlashSubstitutes.flash.events;
using UniRx;
using VelroLix.FlashRewrittenClassStructure.net;

namespace VelroLix
{
	/// <summary>
	/// The handlers Initialize registers that carry no data on to their streams: each tells its stream that the
	/// answer or the script's event came (the spectator handshake whether it succeeded).
	/// </summary>
	public partial class LocationSocketServer
	{
		/// <summary>
		/// The event must be a ServerCommandEvent, or the cast throws InvalidCastException; its
		/// IsSuccess is the value subscribers get.
		/// </summary>
		void onCaHandshakeSpectator(FlashEvent e) => (((ICaCommandsDataProvider)this).SpectatorHandshakes as Subject<bool>).OnNext(((ServerCommandEvent)e).IsSuccess);

		/// <summary>
		/// The event argument is ignored here, and Unit.Default is the whole notification.
		/// </summary>
		void onCaMapGet(FlashEvent e) => (((ICaCommandsDataProvider)this).Maps as Subject<Unit>).OnNext(Unit.Default);

		void onCaLocidGetNpcInfo(FlashEvent e) => (((ICaCommandsDataProvider)this).LocationIdNpcInfos as Subject<Unit>).OnNext(Unit.Default);

		void onCaLocidGetClientIds(FlashEvent e) => (((ICaCommandsDataProvider)this).LocationIdClientsIds as Subject<Unit>).OnNext(Unit.Default);

		void onCaLocidGetClientInfo(FlashEvent e) => (((ICaCommandsDataProvider)this).LocationIdClientsInfos as Subject<Unit>).OnNext(Unit.Default);

		void onCaGetNpcInfo(FlashEvent e) => (((ICaCommandsDataProvider)this).NpcInfos as Subject<Unit>).OnNext(Unit.Default);

		void onCaGetClientIds(FlashEvent e) => (((ICaCommandsDataProvider)this).ClientsIds as Subject<Unit>).OnNext(Unit.Default);

		void onCaGetClientInfo(FlashEvent e) => (((ICaCommandsDataProvider)this).ClientsInfos as Subject<Unit>).OnNext(Unit.Default);

		/// <summary>
		/// Script events follow the same pattern through the IServerDataProvider view of this
		/// class.
		/// </summary>
		void onEventScriptMove(FlashEvent e) => (((IServerDataProvider)this).ScriptMoves as Subject<Unit>).OnNext(Unit.Default);

		void onEventScriptMoveFailed(FlashEvent e) => (((IServerDataProvider)this).ScriptMoveFails as Subject<Unit>).OnNext(Unit.Default);

		void onEventScriptTeleport(FlashEvent e) => (((IServerDataProvider)this).ScriptTeleports as Subject<Unit>).OnNext(Unit.Default);

		void onEventScriptTeleportFailed(FlashEvent e) => (((IServerDataProvider)this).ScriptTeleportFails as Subject<Unit>).OnNext(Unit.Default);

		void onEventScriptMapInfo(FlashEvent e) => (((IServerDataProvider)this).ScriptMapInfos as Subject<Unit>).OnNext(Unit.Default);

		void onEventScriptConnectionParameters(FlashEvent e) => (((IServerDataProvider)this).ScriptConnectionsParameters as Subject<Unit>).OnNext(Unit.Default);
	}
}
