/*
 * Immutable art entry that turns one XML art record's Id and ItemId into 64-bit integers and its
 * Count into a 32-bit integer.
 */
using System;
using VelroLix.XmlModels.ChatMessages;

namespace VelroLix.Chat
{
	public struct Art
	{
		public readonly Int64 Id;
		public readonly Int64 ItemId;
		public readonly Int32 Count;

		public Art (VelroLix.XmlModels.ChatMessages.Art art)
		{
			Id = Convert.ToInt64(art.Id);
			ItemId = Convert.ToInt64(art.ItemId);
			Count = art.Count.ToInt32();
		}

		public override string ToString() => $"Art {{Id : {Id}, ItemId : {ItemId}, Count : {Count}}}";
	}
}
