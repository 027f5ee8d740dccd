namespace ZenbeRix.Common.SoundSystem.SoundController
{
    /// <summary>
    /// The one-shot sound effects. The value indexes SoundController's serialized clip list, so the list keeps this order.
    /// </summary>
    public enum SoundFile
    {
        Click,
        ToggleButtonClick,
        Chat,
        NewMails,
        FastChangeOne,
        FastChangeTwo,
        c_start,
        c_move,
        c_damage,
        c_mod,
        c_friend,
        c_end,
    }
}
