/*
 * Names the filter toggles; BonusSetsView exposes the active ones as a list.
 */
namespace ZenbeRix.Scripts.BonusSets
{
	public enum ToggleType
	{
		None,
		Game,
		MyClan,
		Clan,
		Level,
		Artefact,
		Individual,
    }
}
