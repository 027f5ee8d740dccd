namespace FlashSubstitutes.flash.net
{
    /// <summary>The program's substitute for Flash's URLRequest: an address, a method and the data sent.</summary>
    public class FlashURLRequest
    {
        public enum Method
        {
            Get,
            Post,
        }

        public string url;
        public Method method = Method.Get;
        public object data;

        public FlashURLRequest(string url = null)
        {
            this.url = url;
        }
    }
}
