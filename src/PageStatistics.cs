using System;
using System.Net;
using FBReader.Util;

namespace FBReader.Core {
  public static class PageStatistics {
    #region Proeprties

    /// <summary>
    /// This is the Graph endpoint that is fetched.
    /// </summary>
    static String url = "http://graph.facebook.com/SamplePage";
    static String result = null;

    #endregion

    #region Methods

    /// <summary>
    /// GetPageStatistics gets the page likes information of the facebook page
    /// from http://graph.facebook.com/SamplePage
    /// </summary>
    public static void GetPageStatistics() {
      // Any download failure is shown through MessageShow instead of being thrown. In that case
      // result keeps its previous value.
      try {
        using(WebClient client = new WebClient())
          result = client.DownloadString(url);
      }
      catch(Exception ex) {
        MessageShow.ShowException("PageStatistics", ex, false);
      }
    }

    #endregion
  }
}
