/*
 * Replaces configured substrings in a stored string, pairing each with a given value, and passes
 * the result to a serialized UnityEvent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Common.Utils
{
	class SubstringsReplacer : MonoBehaviour
	{
		[SerializeField]
		private string mainString;

		[SerializeField] 
		private string[] substringsToReplace;

		[SerializeField] 
		private UnityEvent<string> onDone;
		
		public void SetMainString( string value )
		{
			mainString = value;
		}
		
		public void Run( string valueToReplaceWith )
		{
			// Wraps the value in a one-element array, so this passes the checks only when exactly
			// one substring is configured.
			Run( new [] { valueToReplaceWith } );
		}
		
		public void Run(string[] valuesToReplaceWith)
		{
			if ( valuesToReplaceWith == null )
			{
				throw new Exception("Values array is null, sorry.");
			}
			if ( substringsToReplace.Length == 0 )
			{
				throw new Exception("Substrings count is zero, sorry.");
			}
			if ( valuesToReplaceWith.Length == 0 )
			{
				throw new Exception("Values count is zero, sorry");
			}
			if( valuesToReplaceWith.Length != substringsToReplace.Length)
			{
				throw new Exception($"Substrings and values count mismatch, sorry. There are {substringsToReplace.Length} substrings, but {valuesToReplaceWith.Length} values.\n\r" +
				                    $"Substrings: [{string.Join('|', substringsToReplace)}].\n\r" +
				                    $"Values: [{string.Join('|', valuesToReplaceWith)}]");
			}
			
			// Pairs are applied in order on the running result: "{a}-{b}" with substrings "{a}",
			// "{b}" and values "x", "y" gives "x-y".
			for (var i = 0; i < valuesToReplaceWith.Length; i++)
			{
				// Overwrites mainString, so a later Run starts from the replaced text unless
				// SetMainString resets it.
				mainString = mainString.Replace(substringsToReplace[i], valuesToReplaceWith[i]);
			}
			
			onDone.Invoke( mainString );
		}
	}
}
