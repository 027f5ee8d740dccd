// Stand-in for RestSharp.Contrib's HttpUtility: the HTML entity helpers, handed on to System.Net.WebUtility.
using System.Net;

namespace RestSharp.Contrib
{
    public static class HttpUtility
    {
        public static string HtmlDecode(string s) => WebUtility.HtmlDecode(s);

        public static string HtmlEncode(string s) => WebUtility.HtmlEncode(s);
    }
}
