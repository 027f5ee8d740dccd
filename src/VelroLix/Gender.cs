namespace VelroLix
{
	/// <summary>
	/// No member is 0, so the default value of a Gender field is not a named member.
	/// </summary>
	[System.Serializable] // !!! ОБЯЗАТЕЛЬНО дефолтное значения НЕ должно соответствовать неопределенному состоянию
	public enum Gender : sbyte
	{
		Female = 1,
		Male = 2,
	}
}
