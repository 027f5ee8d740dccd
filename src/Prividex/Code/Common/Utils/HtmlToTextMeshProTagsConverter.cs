/*
 * Rewrites a limited set of HTML into TextMesh Pro rich text. Font colors become color tags,
 * closing div and p tags become line breaks, a few entities become characters, and links keep only
 * their text.
 */
using System.Text.RegularExpressions;

namespace Prividex.Code.Common.Utils {
    public static class HtmlToTextMeshProTagsConverter {
        public static string Convert (string htmlString) {
            if (string.IsNullOrWhiteSpace(htmlString))
                return htmlString;

            // For example, <font color="red">Hi</font> becomes <color=red>Hi</color>. Here '.'
            // does not cross newlines, so a tag split over lines stays unchanged.
            string result = Regex.Replace(htmlString, "<font color=[\"\'](.*?)[\"\'].*?>(.*?)<\\/font>", "<color=$1>$2</color>");

            result = result.Replace("&nbsp;", "<nobr> </nobr>");
            result = result.Replace("<div>", "");
            result = result.Replace("</div>", "<br>");
            result = result.Replace("<p>", "");
            result = result.Replace("</p>", "<br>");
            result = result.Replace("<br />", "<br>");
            result = result.Replace("&quot;", "\"");
            result = result.Replace("&mdash;", "—");
            result = result.Replace("&ndash;", "–");
            result = result.Replace("&laquo;", "«");
            result = result.Replace("&raquo;", "»");

            result = Regex.Replace(result, "<a href=.*?>(.*?)<\\/a>", "$1");

            return result;
        }
    }
}
