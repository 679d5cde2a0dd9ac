/*
 * A window filled by a WebBrowser that opens the OAuth dialog with response_type=token. After each
 * navigation the new address is tested, and the first one that parses as an OAuth result closes
 * the window. The caller reads FacebookOAuthResult once the window has closed; it stays null if
 * the user closes the window first.
 */
using System;
using System.Windows.Forms;
using Facebook;

namespace FBReader.Core
{
    /// <summary>
    /// Shows Facebook's OAuth dialog in a browser and keeps the result found in the address it
    /// returns to.
    /// </summary>
    public class FacebookLoginDialog : Form
    {
        public FacebookOAuthResult FacebookOAuthResult { get; private set; }

        public FacebookLoginDialog(string appId, string[] extendedPermissions)
        {
            Text = "Facebook login";
            Width = 640;
            Height = 480;
            var browser = new WebBrowser { Dock = DockStyle.Fill };
            browser.Navigated += (sender, e) =>
            {
                FacebookOAuthResult result;
                // An address that carries an error also parses, so a refused login closes the
                // window too, with IsSuccess false.
                if (FacebookOAuthResult.TryParse(e.Url, out result))
                {
                    FacebookOAuthResult = result;
                    Close();
                }
            };
            Controls.Add(browser);
            browser.Navigate(string.Format(
                "https://www.facebook.com/dialog/oauth?client_id={0}&redirect_uri={1}&response_type=token&scope={2}",
                Uri.EscapeDataString(appId), Uri.EscapeDataString("https://www.facebook.com/connect/login_success.html"),
                Uri.EscapeDataString(string.Join(",", extendedPermissions))));
        }
    }
}
