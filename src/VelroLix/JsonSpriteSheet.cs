/*
 * Serializable holder for a sprite sheet's frame array and meta block.
 */
using System;

namespace VelroLix
{
	[Serializable]
	public class JsonSpriteSheet
	{
		public JsonSpriteSheetFrame[] frames;
		public JsonSpriteSheetMeta meta;
	}
}
