/*
 * Contract for an object that becomes ready through ReadyUp, exposing a flag and an event.
 */
using System;

namespace Prividex.Code.Abstractions.MustReadyOnApplicationStart
{
	public interface IReady
	{
		event Action OnReady;
		bool IsReady { get; }
		void ReadyUp();
	}
}
