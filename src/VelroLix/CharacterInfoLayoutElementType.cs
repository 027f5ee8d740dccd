namespace VelroLix
{
	/// <summary>
	/// How a CharacterInfoLayoutElement takes its height from its children: their sum, or the tallest.
	/// </summary>
	public enum CharacterInfoLayoutElementType
	{
		Increment,
		Maximum,
	}
}
