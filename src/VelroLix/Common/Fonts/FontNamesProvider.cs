/*
 * Asset mapping font keys to TMP font assets and returning the asset's name for a key. A linear
 * scan returns the first matching binding, and a missing key logs an error and yields an empty
 * string.
 */
using System;

using UnityEngine;
using TMPro;

namespace VelroLix.Common.Fonts
{
	[CreateAssetMenu( fileName = FILENAME, menuName = "ElteDex/Common/Fonts/FontNamesProvider" )]
	public class FontNamesProvider : ScriptableObject
	{
		private const string FILENAME = "FontNamesProvider";

		[Serializable]
		private struct ReferenceKeyPair
		{
			public FontKeys Key;
			public TMP_FontAsset Reference;
		}

		[SerializeField] private ReferenceKeyPair[] Bindings;

		public string GetFontNameByKey(FontKeys key)
		{
			for (int i = 0; i < Bindings.Length; i++)
			{
				if (Bindings[i].Key == key)
					return Bindings[i].Reference.name;
			}

			string error = $"{FILENAME} - GetFontNameByKey: Cannot find a font with the \"{key}\" key!";
			Debug.LogError($"{error}");
			return string.Empty;

		}
	}
}
