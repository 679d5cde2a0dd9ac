using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using Facebook;

namespace FBReader.Util
{
    public static class Utils
    {
        public enum ImageSize
        {
            Small
        }

        /// <summary>
        /// Writes the object with BinaryFormatter, making the folder when missing. A failure sets
        /// hasErrors and is reported through MessageShow.
        /// </summary>
        public static void SerializeToBinaryFile<T>(this T obj, string fileName, out bool hasErrors, bool suppressError = false)
        {
            hasErrors = false;
            try
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                    new BinaryFormatter().Serialize(stream, obj);
            }
            catch (Exception ex)
            {
                hasErrors = true;
                MessageShow.ShowException(fileName, ex, suppressError);
            }
        }

        /// <summary>
        /// A missing file gives a new T; a file that can't be read is reported and the exception
        /// rethrown.
        /// </summary>
        public static T DeSerializeBinaryFile<T>(string fileName, bool suppressError = false) where T : new()
        {
            if (!File.Exists(fileName))
                return new T();

            try
            {
                using (var stream = File.Open(fileName, FileMode.Open, FileAccess.Read))
                    return (T)new BinaryFormatter().Deserialize(stream);
            }
            catch (Exception ex)
            {
                MessageShow.ShowException(fileName, ex, suppressError);
                throw;
            }
        }

        public static T Clone<T>(this T obj)
        {
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, obj);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// Graph JSON into plain dictionaries: nested objects become dictionaries and nested arrays
        /// lists of dictionaries.
        /// </summary>
        public static Dictionary<string, object> BuildObject(JsonObject jsonObject)
        {
            var result = new Dictionary<string, object>(jsonObject.Count);
            foreach (var item in jsonObject)
            {
                object value = item.Value;
                if (value is JsonObject)
                    value = BuildObject((JsonObject)value);
                else if (value is JsonArray)
                    value = ((JsonArray)value).Select(element => BuildObject(item.Key, element)).ToList();
                result.Add(item.Key, value);
            }
            return result;
        }

        /// <summary>
        /// A value that is no JsonObject becomes { key: value }.
        /// </summary>
        public static Dictionary<string, object> BuildObject(string key, object value)
        {
            var jsonObject = value as JsonObject;
            return jsonObject != null ? BuildObject(jsonObject) : new Dictionary<string, object> { { key, value } };
        }

        /// <summary>
        /// A Graph time such as 2012-05-01T10:20:30+0000 as that instant in UTC; empty or unreadable
        /// text gives DateTime.MinValue.
        /// </summary>
        public static DateTime ParseDate(this string text)
        {
            DateTime result;
            if (string.IsNullOrEmpty(text) || !DateTime.TryParse(text, CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result))
                return DateTime.MinValue;
            return result;
        }

        /// <summary>
        /// The picture at url in the size asked of the Graph picture endpoint; null when the
        /// download fails.
        /// </summary>
        public static Image DownloadImage(string url, ImageSize size)
        {
            try
            {
                string address = url + (url.Contains("?") ? "&" : "?") + "type=" + size.ToString().ToLowerInvariant();
                using (var client = new WebClient())
                using (var stream = new MemoryStream(client.DownloadData(address)))
                using (var image = Image.FromStream(stream))
                    return new Bitmap(image);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool Contains(this string text, string value, StringComparison comparison)
        {
            return text.IndexOf(value, comparison) >= 0;
        }
    }
}
