/*
 * Serializable pair linking an int Art value to an actor view container.
 */
using System;

namespace VelroLix
{
    [Serializable]
	internal struct ActorArtKVP
	{
		public int Art;
		public ActorViewContainer Actor;
	}
}
