// Stand-in for the Facebook C# SDK (not served here): only the members FBReader.Core calls.
using System;
using System.Web;

namespace Facebook
{
    public class FacebookOAuthResult
    {
        public bool IsSuccess { get; private set; }
        public string AccessToken { get; private set; }
        public DateTime Expires { get; private set; }
        public string ErrorDescription { get; private set; }

        /// <summary>
        /// True when the fragment or the query of the URL holds access_token or error.
        /// </summary>
        public static bool TryParse(Uri url, out FacebookOAuthResult result)
        {
            result = null;
            var parts = HttpUtility.ParseQueryString(url.Fragment.TrimStart('#'));
            parts.Add(HttpUtility.ParseQueryString(url.Query));
            if (parts["access_token"] == null && parts["error"] == null)
                return false;

            long seconds;
            result = new FacebookOAuthResult
            {
                AccessToken = parts["access_token"],
                IsSuccess = parts["access_token"] != null,
                ErrorDescription = parts["error_description"],
                Expires = long.TryParse(parts["expires_in"], out seconds) ? DateTime.Now.AddSeconds(seconds) : DateTime.MaxValue
            };
            return true;
        }
    }
}
