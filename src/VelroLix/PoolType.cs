/*
 * Assembly-internal serializable enum with two pool kinds.
 */
namespace VelroLix
{
	[System.Serializable]
	internal enum PoolType
	{
		Bitch,
		Lamb
	}
}
