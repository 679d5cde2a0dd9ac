/*
 * Holds the fixed table of languages offered for translation and maps an English language name to
 * its language code. Each DisplayItem stores the code as Value, the English name as Name and the
 * name in the language itself as DisplayName. GetTranslationTag searches that table by Name.
 */
using System.Collections.Generic;
using System.Linq;

namespace FBReader.Core
{
    public class LanguagesCodes
    {
        /// <summary>
        /// Name Translation
        /// DisplayName
        /// </summary>
        public List<DisplayItem<string>> Languages { get; private set; }

        public LanguagesCodes()
        {
            // Each instance builds its own table of 34 entries; the 44 is only the list's starting
            // capacity. All codes are two letters except the two Chinese variants, zh-CHS and
            // zh-CHT.
            Languages = new List<DisplayItem<string>>(44){new DisplayItem<string>("ar", "Arabic","العربية") , 
                new DisplayItem<string>("cs", "Czech","česky, čeština"), 
                new DisplayItem<string>("da", "Danish","dansk"),
                new DisplayItem<string>("de", "German","Deutsch"), 
                new DisplayItem<string>("en", "English","English"), 
                new DisplayItem<string>("et", "Estonian","eesti, eesti keel"), 
                new DisplayItem<string>("fi", "Finnish","suomi, suomen kieli"),
                new DisplayItem<string>("fr", "French","français"), 
                new DisplayItem<string>("nl", "Dutch","Nederlands, Vlaams"),
                new DisplayItem<string>("el", "Greek","Ελληνικά"),
                new DisplayItem<string>("he", "Hebrew","עברית"),
                new DisplayItem<string>("ht", "Haitian Creole","Kreyòl ayisyen"), 
                new DisplayItem<string>("hu", "Hungarian","Magyar"), 
                new DisplayItem<string>("id", "Indonesian","Bahasa Indonesia"), 
                new DisplayItem<string>("it", "Italian","Italiano"),
                new DisplayItem<string>("ja", "Japanese","日本語"), 
                new DisplayItem<string>("ko", "Korean","한국어"), 
                new DisplayItem<string>("lt", "Lithuanian","lietuvių kalba"),
                new DisplayItem<string>("lv", "Latvian","latviešu valoda"), 
                new DisplayItem<string>("no", "Norwegian","Norsk"), 
                new DisplayItem<string>("pl", "Polish","polski"),
                new DisplayItem<string>("pt", "Portuguese","Português"), 
                new DisplayItem<string>("ro", "Romanian","română"), 
                new DisplayItem<string>("es", "Spanish","español"),
                new DisplayItem<string>("ru", "Russian","русский язык"), 
                new DisplayItem<string>("sk", "Slovak","slovenčina"), 
                new DisplayItem<string>("sl", "Slovene","slovenščina"), 
                new DisplayItem<string>("sv", "Swedish","svenska"), 
                new DisplayItem<string>("th", "Thai","ไทย"),
                new DisplayItem<string>("tr", "Turkish","Türkçe"), 
                new DisplayItem<string>("uk", "Ukrainian","українська"),
                new DisplayItem<string>("vi", "Vietnamese","Tiếng Việt"), 
                new DisplayItem<string>("zh-CHS", "Simplified Chinese","中文"),
                new DisplayItem<string>("zh-CHT", "Traditional Chinese","")


            };
        }

        public string GetTranslationTag(string name)
        {
            // Matching is exact and case-sensitive on the English name: "German" returns "de",
            // while "german" or an unknown name returns string.Empty. SingleOrDefault would throw
            // if two entries shared a Name, so names in the table must stay unique.
            DisplayItem<string> item = Languages.Where(itm => itm.Name == name).SingleOrDefault();
            return item != null ? item.Value : string.Empty;
        }

        /// <summary>
        /// Generic over the value type, though this class only stores string codes in it.
        /// </summary>
        public sealed class DisplayItem<T>
        {
            public string DisplayName { get; private set; }
            public string Name { get; private set; }
            /// <summary>
            /// Combines the English and native names, e.g. "German (Deutsch)".
            /// </summary>
            public string FullName { get { return string.Format("{0} ({1})",Name,DisplayName);}}
            public T Value { get; private set; }

            #region Constructor

            /// <summary>
            /// Argument order is value, English name, native name, matching table entries such as
            /// ("ar", "Arabic", ...). The constructor is internal, so items are created only within
            /// this assembly.
            /// </summary>
            internal DisplayItem(T value, string name, string displayName)
            {
                DisplayName = displayName;
                Name = name;
                Value = value;
            }

            #endregion

        }
    }
}
