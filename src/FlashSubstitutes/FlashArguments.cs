namespace FlashSubstitutes
{
    /// <summary>The program's substitute for Flash's arguments object: the function called and the values it was given.</summary>
    public class FlashArguments : FlashObject
    {
        public FlashFunction Callee { get; }

        public object[] Args { get; }

        public FlashArguments(FlashFunction callee, object[] args)
        {
            Callee = callee;
            Args = args ?? new object[0];
        }
    }
}
