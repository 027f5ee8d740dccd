/*
 * Serializable containers that let the Inspector set each column's spell cells and connector
 * images, and the three connector sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Skills.Scripts
{
	[Serializable]
	public class Branch
	{
		public List<SkillsTreeAvailableSpellItem> Spells;
	}
	
	[Serializable]
	public class Transition
	{
		public List<Image> Transitions;
	}
	
	[Serializable]
	public class TransitionSpritesPack
	{
		public Sprite DownLeft;
		public Sprite DownRight;
		public Sprite Down;
	}
}
