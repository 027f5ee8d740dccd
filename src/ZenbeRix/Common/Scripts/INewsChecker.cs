namespace ZenbeRix.Common.Scripts
{
    /// <summary>
    /// Knows whether there is news the player has not read; reading the news marks it read.
    /// </summary>
    public interface INewsChecker
    {
        void SetLastReadedNewsPubDate(string value);
    }
}
