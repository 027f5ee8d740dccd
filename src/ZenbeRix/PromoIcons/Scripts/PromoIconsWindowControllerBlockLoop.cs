namespace ZenbeRix.PromoIcons.Scripts {
  public partial class PromoIconsWindowController {
    /// <summary>
    /// True while an icon's window is open (the newbie pack's): the loader's periodic reload waits, so the icons
    /// are not rebuilt under it.
    /// </summary>
    public bool IsLoopBlocked { get; private set; }

    private void BlockLoop(bool value) {
      IsLoopBlocked = value;
    }
  }
}
