namespace VelroLix
{
	/// <summary>
	/// Only one way of waiting exists.
	/// </summary>
	public enum WaitTillType
	{
		NextFrame
	}
}
