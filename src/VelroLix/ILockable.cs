namespace VelroLix
{
    /// <summary>What a Flash window locks while it starts (UIOWindow.InitLocker).</summary>
    public interface ILockable
    {
    }
}
