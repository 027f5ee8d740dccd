namespace VelroLix
{
    /// <summary>The location's state machine as its states (LocationStateBase) drive it: the answers they give and what they read.</summary>
    public interface IStateMachineController
    {
        void Yes();
        void No();
        void Done();
        void Disconnected();
        void SetReload(bool value);
        bool SaveToDestroy { get; set; }
        T GetComponentInChildren<T>();
    }
}
