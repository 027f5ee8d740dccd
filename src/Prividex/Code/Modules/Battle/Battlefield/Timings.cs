namespace Prividex.Code.Modules.Battle.Battlefield {
    /// <summary>
    /// How long each battlefield animation takes, in seconds. Every duration is scaled by
    /// TimingsMultiplier, which the fast battle setting sets to 0.5.
    /// </summary>
    internal static class Timings {
        internal static float TimingsMultiplier { get; set; } = 1f;

        internal static float InitialAppearance => 0.5f * TimingsMultiplier;
        internal static float DelayInAppearanceForEachChip => 0.01f * TimingsMultiplier;
        internal static float ChipSwap => 0.25f * TimingsMultiplier;
        internal static float ChipCollect => 0.3f * TimingsMultiplier;
        internal static float ChipFall => 0.3f * TimingsMultiplier;
        internal static float ChipChange => 0.3f * TimingsMultiplier;
        internal static float FullDrop => 0.5f * TimingsMultiplier;
        internal static float GameOver => 1f * TimingsMultiplier;
        internal static float Abieffect => 1f * TimingsMultiplier;
        internal static float HealthBarFill => 0.5f * TimingsMultiplier;
        internal static float ManaPointsUpdate => 0.5f * TimingsMultiplier;
        internal static float Padding => 0.05f * TimingsMultiplier;
    }
}
