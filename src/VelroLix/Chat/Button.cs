/*
 * Immutable chat button built from its XML form: it copies the label and action and parses the
 * cost.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using VelroLix.XmlModels.ChatMessages;

namespace VelroLix.Chat
{
	public struct Button
	{
		public readonly string Label;
		public readonly string Action;
		public readonly decimal Cost;

		public Button (VelroLix.XmlModels.ChatMessages.Button button)
		{
			Label = button.Lable;
			Action =  button.Action;
			// Cost is parsed with a fixed "." separator, so "12.50" gives 12.50 under any culture.
			// A button with no cost element gets zero.
			Cost = button.Cost != null
				? decimal.Parse(button.Cost.Count, new NumberFormatInfo() { NumberDecimalSeparator = "." })
				: decimal.Zero;
		}

		public override string ToString() => $"Button {{Label : {Label}, Action : {Action}, Cost : {Cost}}}";
	}
}
