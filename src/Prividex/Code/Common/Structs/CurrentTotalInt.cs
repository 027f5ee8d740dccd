namespace Prividex.Code.Common.Structs
{
    /// <summary>
    /// A count out of a total, such as the items in an inventory tab out of its capacity. A struct:
    /// a changed copy must be written back where it is kept.
    /// </summary>
    public struct CurrentTotalInt
    {
        public int Current;
        public int Total;

        public CurrentTotalInt(int current, int total)
        {
            Current = current;
            Total = total;
        }

        /// <summary>
        /// What is left to the total, e.g. 3 of 10 gives 7; negative when Current passes Total.
        /// </summary>
        public int Difference => Total - Current;
    }
}
