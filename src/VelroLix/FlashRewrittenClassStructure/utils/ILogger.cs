namespace VelroLix.FlashRewrittenClassStructure.utils
{
    /// <summary>The Flash client's log (TMLogger): errors, lines with a colour, and a jump to the top.</summary>
    public interface ILogger
    {
        void error(string message);

        void add(string s, uint color = 0);

        void top();
    }
}
