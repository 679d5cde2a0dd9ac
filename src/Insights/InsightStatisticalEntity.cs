/*
 * Holds one named insight series as a list of (end_time, value) pairs and keeps it up to date. The
 * JsonArray constructor builds the initial list: object values become dictionaries and scalar
 * values are stored as they are. RefreshDataAsyc fetches the entity by Id on a background task,
 * picks the entry whose "id" matches, and hands that entry's "values" to UpdateData. UpdateData
 * appends only dates that are not yet present.
 */
using System;
using System.Collections.Generic;
using Facebook;
using System.Linq;
using FBReader.Util;
using System.Threading.Tasks;
using System.Runtime.Serialization;

namespace FBReader.Core.Insights
{
    /// <summary>
    /// Field initialisers do not run on deserialization, so these NonSerialized events get their
    /// empty handlers back in OnDeserialization.
    /// </summary>
    [Serializable()]
    public class InsightStatisticalEntity : IDeserializationCallback
    {
        #region Eventhandlers
        public delegate void EventHandler<in T>(object sender, T e) where T : EventArgs;
        [field: NonSerialized]
        public event EventHandler<LogArgs> OnRefreshStart = (sender, e) => { };
        [field: NonSerialized]
        public event EventHandler<ErrorArgs> OnRefreshFailure = (sender, e) => { };
        [field: NonSerialized]
        public event EventHandler<LogArgs> OnsuccessfulRefresh = (sender, e) => { };
        #endregion

        #region Properties

        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Keys are end_time strings in arrival order. Values are a boxed value, a Dictionary, or a
        /// long when added by UpdateData.
        /// </summary>
        public List<KeyValuePair<string, object>> Data { get; protected set; }

        #endregion

        #region Constructors

        public InsightStatisticalEntity(string theid, string name)
        {
            this.Id = theid;
            this.Name = name;
            this.Data = new List<KeyValuePair<string, object>>();
        }

        public InsightStatisticalEntity(string theid, string name, JsonArray data)
            : this(theid, name)
        {
            // Every item must carry both "value" and "end_time". The first item without them
            // throws, and parsing stops there.
            foreach (JsonObject dataItem in data)
            {
                if (dataItem.ContainsKey("value") && dataItem.ContainsKey("end_time"))
                {
                    object entryValue = null;

                    string date = dataItem["end_time"].ToString();

                    //on blog post insights and others type of insight this is not the first level:
                    if (dataItem["value"] is JsonArray)
                    {
                        JsonArray nestedJA = dataItem["value"] as JsonArray;
                        if (nestedJA.Count > 0)
                        {
                        }
                    }
                    else if (dataItem["value"] is JsonObject)
                    {
                        var valueObject = dataItem["value"] as JsonObject;
                        // Copies the nested object's keys into a new dictionary, so the stored
                        // entry keeps none of the JSON object.
                        Dictionary<string, object> values = new Dictionary<string, object>(valueObject.Count);
                        foreach (string key in valueObject.Keys)
                        {
                            values.Add(key, valueObject[key]);
                        }
                        entryValue = values;
                    }
                    else
                    {
                        entryValue = dataItem["value"];
                    }
                    this.Data.Add(new KeyValuePair<string, object>(date, entryValue));
                }
                else
                    throw new ApplicationException();
            }
        }

        #endregion

        public void RefreshDataAsyc(DatabaseContainer facebookContainer)
        {

            OnRefreshStart(this, new LogArgs(string.Format("Refreshing {0} at {1}",
                                                            this.Name, DateTime.Now)));

            Task.Factory.StartNew(() =>
            {
                try
                {
                    FacebookClient fbClient = MultiPurposeSingleton<FacebookClient>.UniqueInstance;
                    // Uses the stored token directly and does not go through a login flow, so the
                    // container must already hold authentication data.
                    fbClient.AccessToken = facebookContainer.FBAutenticationData.AccessToken;

                    var jsonObject = fbClient.Get(this.Id) as JsonObject;
                    var returnedData = jsonObject.Values.ElementAt(0) as JsonArray;
                    // First throws when no entry has a matching id. The catch block then reports
                    // the error as a refresh failure.
                    var entry = returnedData.Cast<JsonObject>().First(itm => itm.ContainsKey("id") && this.Id.Equals(itm["id"]));
                    UpdateData(entry["values"] as JsonArray);

                    OnsuccessfulRefresh(this, new LogArgs(string.Format("Refreshed {0} at {1}",
                                                            this.Name, DateTime.Now)));
                }
                catch (Exception e)
                {
                    OnRefreshFailure(this, new ErrorArgs(e));
                }
            });
        }

        /// <summary>
        /// Unlike the constructor, items without "value" or "end_time" are skipped silently. Every
        /// value that is present must parse as a long, or the call throws FormatException.
        /// </summary>
        public void UpdateData(JsonArray data)
        {
            foreach (JsonObject item in data)
            {              
                
                if (item.ContainsKey("value") && item.ContainsKey("end_time"))
                {
                    string date = item["end_time"].ToString();


                        long value = long.Parse(item["value"].ToString());
                        // An empty match yields a default pair whose Key is null, and that null is
                        // the "not found" signal. For existing dates A and B and incoming A and C,
                        // only C is appended, and A keeps its old value. If Data holds the same
                        // date more than once, SingleOrDefault throws.
                        var existingData = Data.SingleOrDefault(i => i.Key.Equals(date));
                        if (existingData.Key == null)
                        {
                            this.Data.Add(new KeyValuePair<string, object>(date, value));
                        }
                    
                    
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public void OnDeserialization(object sender)
        {
            OnRefreshStart = (s, e) => { };
            OnRefreshFailure = (s, e) => { };
            OnsuccessfulRefresh = (s, e) => { };
        }
    }
}
