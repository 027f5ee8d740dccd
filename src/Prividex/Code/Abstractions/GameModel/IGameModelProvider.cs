/*
 * Hands out the game model, along with a readiness flag and a readiness event.
 */
using System;

namespace Prividex.Code.Abstractions.GameModel
{
	public interface IGameModelProvider
	{
		IGameModel GetGameModel();
		event Action OnReady;
		bool IsReady {get;}
	}
}
