/*
 * Serializable enum of mouse interaction info kinds, with None first.
 */
namespace VelroLix
{
	[System.Serializable]
	public enum MouseInteractionInfoPhase
	{
		None,
		GlobalGridCoords,
		WorldPos,
		LocationId,
		Index,
		LocalGridCoords,
		WorldRotation,
	}
}
