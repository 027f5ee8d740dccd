/*
 * Serializable unified container specialised to hold an IActorView reference.
 */
using System;

namespace VelroLix
{
	[Serializable]
	public class ActorViewContainer : IUnifiedContainer<IActorView>
	{
	}
}
