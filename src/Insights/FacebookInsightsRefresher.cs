/*
 * Logs in to Facebook and fetches a page's aggregated insights in the background. FacebookLogin
 * puts an access token on the shared FacebookClient singleton. It reuses the stored token or, if
 * there is none, gets a new one through a modal login dialog. ReadInsightsAsyc raises
 * OnRefreshStart, runs that login on the calling thread, and then starts a task. The task calls
 * the Graph API and passes the first returned array to the page's ProcessData. The task reports
 * its outcome through OnsuccessfulRefresh or OnRefreshFailure, and those handlers run on the
 * task's thread.
 */
using System;
using System.Windows.Forms;
using Facebook;
using FBReader.Util;
using System.Threading.Tasks;
using System.Linq;
using Microsoft.Win32;
using System.Net.NetworkInformation;

namespace FBReader.Core.Insights
{
    public class FacebookInsightsRefresher
    {
        #region Events
        /// <summary>
        /// A local delegate type that shadows System.EventHandler&lt;T&gt;. Because T is
        /// contravariant, a handler written for a base EventArgs type can be assigned to these
        /// events.
        /// </summary>
        public delegate void EventHandler<in T>(object sender, T e) where T : EventArgs;

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event EventHandler<LogArgs> OnRefreshStart = (sender, e) => { };
        public event EventHandler<LogArgs> OnsuccessfulRefresh = (sender, e) => { };
        public event EventHandler<ErrorArgs> OnRefreshFailure = (sender, e) => { };
        #endregion
        #region Properties
        private DatabaseContainer FBContainer { get; set; }
        private AppSettings Settings { get; set; }
        private bool suppressedFinishedEvent { get; set; }

        #endregion
        public FacebookInsightsRefresher(DatabaseContainer fbContainer, AppSettings settings) 
        {
            this.FBContainer = fbContainer;
            this.Settings = settings;
        }

        public void FacebookLogin(DatabaseContainer faceBookContainer, bool forceConnection = false)
        {
            string consumerKey = "YOUR_FACEBOOK_APP_ID";
            string[] extendedPermissions = new[] { "user_about_me", "offline_access", "read_stream", 
                                                       "read_mailbox", "read_insights" };
            // Login is skipped only when the call is not forced and a non-empty token is already
            // stored.
            if (forceConnection || faceBookContainer.FBAutenticationData == null || string.IsNullOrEmpty(faceBookContainer.FBAutenticationData.AccessToken))
            {
                // The stored authentication is replaced before the dialog opens. After a failed or
                // cancelled login the token is therefore empty, so the next call prompts again.
                faceBookContainer.FBAutenticationData = new DatabaseContainer.FacebookAutentication();
                FacebookLoginDialog fDialog = new FacebookLoginDialog(consumerKey, extendedPermissions);
                fDialog.ShowDialog();

                if (fDialog.FacebookOAuthResult != null && fDialog.FacebookOAuthResult.IsSuccess)
                {
                    // The token goes on the process-wide client that every later Get call uses,
                    // and it is also saved in the container.
                    FacebookClient fbClient = MultiPurposeSingleton<FacebookClient>.UniqueInstance;
                    fbClient.AccessToken = fDialog.FacebookOAuthResult.AccessToken;
                    faceBookContainer.FBAutenticationData.AccessToken = fbClient.AccessToken;
                    faceBookContainer.FBAutenticationData.Expires = fDialog.FacebookOAuthResult.Expires;
                }
                else
                {
                    // The user denied the permission 
                    //   or closed the facebook login form.

                    string msg = string.Empty;
                    if (fDialog.FacebookOAuthResult != null)
                        msg = fDialog.FacebookOAuthResult.ErrorDescription;
                    else
                        msg = "You need to login to facebook to view your news feed posts";

                    MessageBox.Show(
                   msg);
                }
            }
            else
            {
                FacebookClient fbClient = MultiPurposeSingleton<FacebookClient>.UniqueInstance;
                fbClient.AccessToken = faceBookContainer.FBAutenticationData.AccessToken;
            }
        }


        /// <summary>
        /// Reads the different aggregated insights provided by Facebook api
        /// </summary>
        /// <param name="page">The Page Container</param>
        /// <param name="altCommand">Alternative command</param>
        public void ReadInsightsAsyc(PageInsights page, string altCommand = null)
        {
            // If no alternative command is given, the command is "<PageID>/insights/".
            string command = string.IsNullOrEmpty(altCommand) ? 
                                    string.Format("{0}/insights/",
                                    page.PageID) :  altCommand;


            if (FBContainer == null)
                throw new ArgumentNullException("fbContainer");

            #region populate insights

            //call event OnRefreshStart
            OnRefreshStart(this, new LogArgs(string.Format("starting Insights API call at At : {0}\n",
                                                      DateTime.Now)));


            // Runs before the task starts, so the shared client has its token before the
            // background Get call reads it.
            FacebookLogin(FBContainer, false);

            Task.Factory.StartNew(() =>
            {
                FacebookClient fbClient
                    = MultiPurposeSingleton<FacebookClient>.UniqueInstance;

                try
                {
                    var jsonObject = fbClient.Get(command) as JsonObject;

                    // Assumes the response's first value is the data array. A different shape
                    // leaves returnedData null, and the failure then reaches the catch block.
                    var returnedData = jsonObject.Values.ElementAt(0) as JsonArray;

                    //call event OnsuccessfulRefresh
                    OnsuccessfulRefresh(this, new LogArgs(
                                string.Format("Insights API call ended At : {0}\n",
                                          DateTime.Now)));


                    page.ProcessData(returnedData);


                }
                catch (Exception e)
                {
                    var newex = new ApplicationException("Unable to update. If the network connection is working fine please reset the connection to facebook. If the error repeats please report this the developer (by its Facebook page for example).", e);
                    // Notification is suppressed when the NotifyOnErrors setting is off.
                    MessageShow.ShowException(this, newex, !Settings.AppFaceBookSettings.NotifyOnErrors);

                    //call event OnRefreshFailure
                    OnRefreshFailure(this, new ErrorArgs(newex));
                }

            });


            #endregion
        }

    }

}
