namespace ZenbeRix.Common.SoundSystem.SoundController
{
    /// <summary>
    /// Plays the one-shot sound effects (SoundController, registered in the convergence).
    /// </summary>
    public interface ISoundController
    {
        void PlaySound(SoundFile file);
    }
}
