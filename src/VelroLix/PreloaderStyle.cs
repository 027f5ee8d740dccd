namespace VelroLix
{
    /// <summary>The loading screen's art, by the game model's preloader style (the top data's "preloaderstyle").</summary>
    public enum PreloaderStyle
    {
        Default,
        Halloween,
        Winter,
    }
}
