/*
 * Collects statistics from a page's insights feed, keyed by metric id, so repeated fetches merge
 * into the same entities instead of duplicating them. ProcessData walks a JSON array and either
 * creates an InsightStatisticalEntity for an unseen id or hands the new values to the existing
 * one. It then raises OnFinishedProcessing with a timestamped log message. The event is excluded
 * from serialization and reset after deserialization, so raising it does not meet a null delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Facebook;
using FBReader.Core.Interfaces;

namespace FBReader.Core.Insights
{
    [Serializable]
    public class PageInsights : IDeserializationCallback
    {
        [field: NonSerialized]
        public event EventHandler<LogArgs> OnFinishedProcessing = delegate { };

        #region Constructor

        public PageInsights(string name, string id)
        {
            PageName = name;
            PageID = id;

            Data = new List<InsightStatisticalEntity>();
        }

        #endregion

        public void ProcessData(JsonArray postsArray)
        {
            foreach (JsonObject valueObj in postsArray)
            {
                string id = string.Empty;
                if (valueObj.ContainsKey("id"))
                    id = valueObj["id"].ToString();
                
                string name = string.Empty;
                // Builds a label such as "page_views(day)" from name "page_views" and period
                // "day"; if either key is absent the label stays empty.
                if (valueObj.ContainsKey("name") && valueObj.ContainsKey("period"))
                    name = string.Format("{0}({1})",valueObj["name"],valueObj["period"]);
                
                JsonArray values = valueObj["values"] as JsonArray;

                // SingleOrDefault relies on the add-or-update below keeping at most one entity per
                // id in Data.
                InsightStatisticalEntity existing = Data.SingleOrDefault( i=>i.Id == id);
                if (existing == null)
                {
                    Data.Add(new InsightStatisticalEntity( id, name, values));
                }
                else
                {
                    existing.UpdateData(values);
                }
            }
            OnFinishedProcessing(this, new LogArgs("Finished processing at " + DateTime.Now));
        }

        #region IDeserializationCallback Members

        public void OnDeserialization(object sender)
        {
            OnFinishedProcessing = delegate
                   {
                   };
        }

        #endregion

        #region Class Properties

        public string PageID { get; protected set; }
        public string PageName { get; set; }

        /// <summary>
        /// Data which we pull from facebook Insights
        /// </summary>
        public List<InsightStatisticalEntity> Data { get; protected set; }

        #endregion
    }
}
