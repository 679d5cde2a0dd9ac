using System.Net;
using System.Windows.Forms;

namespace FBReader.Core
{
    /// <summary>
    /// Contains some strings used for advertisments in FBReader
    /// </summary>
    public static class Shared
    {
        /// <summary>
        /// Gets the Clicksor Advertisment
        /// </summary>
        public static string Clicksor
        {
            get
            {
                // This is a fixed snippet. The ids in the URL are literal placeholders and are not
                // filled in here.
                return "<script type=\"text/javascript\">clicksor_enable_inter = true; clicksor_maxad = -1;clicksor_hourcap = -1; clicksor_showcap = 2;clicksor_default_url = '';clicksor_banner_border = '#A0D000'; clicksor_banner_ad_bg = '#FFFFFF';clicksor_banner_link_color = '#000000'; clicksor_banner_text_color = '#666666';clicksor_banner_image_banner = true; clicksor_banner_text_banner = true;clicksor_layer_border_color = '#A0D000';clicksor_layer_ad_bg = '#FFFFFF'; clicksor_layer_ad_link_color = '#000000';clicksor_layer_ad_text_color = '#666666'; clicksor_text_link_bg = '';clicksor_text_link_color = '#0c29ff'; clicksor_enable_text_link = true;clicksor_layer_banner = false;</script><script type=\"text/javascript\" src=\"http://ads.clicksor.com/newServing/showAd.php?nid=1&amp;pid=YOUR_CLICKSOR_PID&amp;adtype=2&amp;sid=YOUR_CLICKSOR_SID&amp;float=1\"></script><noscript><a href=\"http://www.yesadvertising.com\">affiliate marketing</a></noscript>";
            }
        }
        /// <summary>
        /// Gets BidVertizer advertisment
        /// </summary>
        public static string BidVertizerAd
        {
            get
            {
                return "<!-- Begin BidVertiser code --><SCRIPT SRC=\"http://bdv.bidvertiser.com/BidVertiser.dbm?pid=YOUR_BIDVERTISER_PID&bid=YOUR_BIDVERTISER_BID\" type=\"text/javascript\"></SCRIPT><noscript><a href=\"http://www.bidvertiser.com\">marketing</a></noscript><!-- End BidVertiser code --> ";
            }
        }
        /// <summary>
        /// Width and height go straight into the script as numbers for ch_width and ch_height, for
        /// example 300 and 250 give ch_width = 300;ch_height = 250;.
        /// </summary>
        public static string ChitikaAd(int width, int heigth)
        {
            return string.Format("<script type=\"text/javascript\">ch_client = \"YOUR_CHITIKA_CLIENT\";ch_width = {0};ch_height = {1};ch_type = \"mpu\";ch_sid = \"Chitika Default\";ch_color_site_link = \"0000CC\";ch_color_title = \"0000CC\";ch_color_border = \"FFFFFF\";ch_color_text = \"000000\";ch_color_bg = \"FFFFFF\";</script><script src=\"http://scripts.chitika.net/eminimalls/amm.js\" type=\"text/javascript\"></script>", width, heigth); 
        }

        /// <summary>
        /// Creates an html document has two parts, one part contains the same link
        /// and the other one contains an advertisment flash.
        /// </summary>
        /// <param name="link">The link to open directly</param>
        /// <returns>The html code</returns>
        public static string openDirectLink(string link, int heigth)
        {
            // The first column takes the remaining width and the second is heigth pixels wide. For
            // example, 200 gives cols=*,200. The link is HTML-encoded into the attribute, and both
            // frames share the name "top".
            return string.Format("<frameset cols=*,{0}><frame src=\"{1}\" name=\"top\"><frame src=\"http://banner.example/banner730x90.html\" name=\"top\"></frameset>", heigth, WebUtility.HtmlEncode(link));
        }
    }
}
