/*
 * Base for parsing one server-to-client command. ProcessBytes wraps the payload in a stream, reads
 * the leading int16 command id and then calls the subclass hook. The hook reads the remaining
 * fields through CommandReader before the reader is disposed.
 */
using System;
using System.IO;

namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
	[Serializable]
	public abstract class AbstractCommand
	{
		public short CommandId { get; private set; }

		public BattleProtocol.CommandStatuses CommandStatus { get; set; }

		protected BinaryReader CommandReader { get; private set; }

		protected long BytesLeft
		{
			// Remaining unread bytes of the payload. It is valid only during ProcessCommandBytes,
			// while the stream is open.
			get { return CommandReader.BaseStream.Length - CommandReader.BaseStream.Position; }
		}
		
		public void ProcessBytes(byte[] payloadBytes)
		{
			var memoryStream = new MemoryStream(payloadBytes);
			CommandReader = new BinaryReader(memoryStream);
			
			CommandId = CommandReader.ReadInt16();
			ProcessCommandBytes();
			
			CommandReader.Dispose();
			memoryStream.Dispose();
		}

		protected abstract void ProcessCommandBytes();
	}
}
