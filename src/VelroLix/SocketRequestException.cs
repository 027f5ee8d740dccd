/*
 * Exception carrying the query id of the socket request it concerns.
 */
using System;

namespace VelroLix
{
	public class SocketRequestException : ApplicationException
	{
		public readonly int QueryId;
		

		public SocketRequestException(int queryId, string message = null) : base(message)
		{
			QueryId = queryId;
		}
	}
}
