/*
 * Builds small HTML fragments as strings. Only the URLs pass through HtmlEncode; text, colour,
 * alternate text and align go in as given, so they may carry markup.
 */
using System.Net;

namespace FBReader.Util
{
    public static class HTMLElements
    {
        public static string AddLink(string text, string url, string color = null)
        {
            if (!string.IsNullOrEmpty(color))
                text = string.Format("<font color=\"{0}\">{1}</font>", color, text);
            return string.Format("<a href=\"{0}\">{1}</a>", WebUtility.HtmlEncode(url), text);
        }

        public static string AddImage(string imageUrl, string alternateText, string align)
        {
            return string.Format("<img src=\"{0}\" alt=\"{1}\" align=\"{2}\">", WebUtility.HtmlEncode(imageUrl), alternateText, align);
        }

        public static string AddImageWithLink(string imageUrl, string linkUrl, string align)
        {
            // For example, image p.jpg, link x?a=1&b=2 and align left give <a
            // href="x?a=1&amp;b=2"><img src="p.jpg" alt="" align="left"></a>.
            return string.Format("<a href=\"{0}\">{1}</a>", WebUtility.HtmlEncode(linkUrl), AddImage(imageUrl, string.Empty, align));
        }
    }
}
