namespace com.rensavik.Unity.Runnable.Abstractions
{
    /// <summary>
    /// Contravariant in T, so a runner accepting a base info type can serve where a derived info
    /// type is expected.
    /// </summary>
    public interface IRunnable<in T>
    {
        /// <summary>
        /// Called to allow the command to run.
        /// </summary>
        /// <param name="runInfo">Parameter that conveys state about the command.</param>
        void Run(T runInfo);
    }

    /// <summary>
    /// Separate non-generic form for commands needing no run state.
    /// </summary>
    public interface IRunnable
    {
        /// <summary>
        /// Called to allow the command to run with no additional information.
        /// </summary>
        void Run();
    }
}
