// Stand-in for the Facebook C# SDK (not served here): only the members FBReader.Core calls.
// The Graph address comes from FACEBOOK_GRAPH_URL; a file: address is a folder of answers.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook
{
    public class FacebookClient
    {
        public string AccessToken { get; set; }

        /// <summary>
        /// The parsed Graph answer for the path: JsonObject, JsonArray, string, long, double, bool
        /// or null. Failures throw.
        /// </summary>
        public object Get(string path)
        {
            string address = Environment.GetEnvironmentVariable("FACEBOOK_GRAPH_URL");
            if (string.IsNullOrEmpty(address)) address = "https://graph.facebook.com/";
            if (!address.EndsWith("/")) address += "/";
            var baseUri = new Uri(address);

            string text;
            if (baseUri.IsFile)
            {
                text = File.ReadAllText(Path.Combine(baseUri.LocalPath, path.Trim('/') + ".json"));
            }
            else
            {
                string url = address + path.TrimStart('/');
                if (!string.IsNullOrEmpty(AccessToken))
                    url += (url.Contains("?") ? "&" : "?") + "access_token=" + Uri.EscapeDataString(AccessToken);
                // A Graph error surfaces here as WebClient's WebException, and a missing answer
                // file as the exception from File.ReadAllText, where the SDK throws its own
                // FacebookApiException types.
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    text = client.DownloadString(url);
            }

            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                return Convert(JToken.ReadFrom(reader));
        }

        private static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var obj = new JsonObject();
                    foreach (var property in ((JObject)token).Properties())
                        obj.Add(property.Name, Convert(property.Value));
                    return obj;
                case JTokenType.Array:
                    var array = new JsonArray();
                    array.AddRange(token.Children().Select(Convert));
                    return array;
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
