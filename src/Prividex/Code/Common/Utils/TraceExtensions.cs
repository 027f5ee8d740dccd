/*
 * Extension methods on any object. Trace joins the given values with spaces and logs them at a
 * chosen level. FireException joins them with commas into the message of a thrown exception that
 * names the caller's type and the delegate's method.
 */
using System;
using System.Text;
using UnityEngine;
using Object = System.Object;

namespace Prividex.Code.Common.Utils
{
	public static class TraceExtensions
	{
		/// <summary>
		/// Defaults to warning level.
		/// </summary>
		public static void Trace( this Object thisObject , params Object[] objectsToTrace )  => Trace( thisObject , LogType.Warning , objectsToTrace );
		public static void Trace( this Object thisObject , LogType logType , params Object[] objectsToTrace )
		{
			var sb = new StringBuilder();

			for (int i = 0, length = objectsToTrace.Length; i < length; i++)
			{
				sb.Append(objectsToTrace[i]);
				if( length - i > 1 )
				{
					sb.Append(' ');
				}
			}

			// LogType.Exception and any other unlisted value are logged as errors.
			switch (logType)
			{
				case LogType.Error : Debug.LogError(sb); break;
				case LogType.Assert : Debug.LogAssertion(sb); break;
				case LogType.Warning : Debug.LogWarning(sb); break;
				case LogType.Log : Debug.Log(sb); break;
				default: Debug.LogError(sb); break;
			}
		}

		public static void FireException( this Object thisObject , Delegate method , params Object[] objectsToAddToExceptionMessage )
		{
			var sb = new StringBuilder();

			for (var i = 0; i < objectsToAddToExceptionMessage.Length; i++)
			{
				var parameter = objectsToAddToExceptionMessage[i];
				sb.Append(parameter);
				if( objectsToAddToExceptionMessage.Length - i > 1 )
				{
					sb.Append(", ");
				}
			}
			
			// Values 1 and "a" end the message with "Relates to: 1, a."; a null thisObject throws
			// at GetType instead.
			throw new Exception($"Specific exception fired from {thisObject.GetType().Name}, method: {method.Method.Name}."+
			                    $" Relates to: {sb}.");
		}
	}
}
