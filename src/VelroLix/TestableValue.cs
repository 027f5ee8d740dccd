/*
 * Serializable record of a named, typed value and its parent, all held as strings.
 */
using System;
using UnityEngine;

namespace VelroLix
{
	[Serializable]
	public struct TestableValue
	{
		public string ParentName;
		public string ParentType;

		public string Name;
		public string Type;
		public string Value;
	}
}
