/*
 * Keeps process-wide static state: public application settings and a database container accessible
 * only within this class.
 */
using Aggregator.Data;

namespace FBReader.Core {
   public static class SettingsHolder {
      private static DatabaseContainer facebookDatabase;
      private static DatabaseContainer FacebookDatabase {
         get => facebookDatabase;
         set => facebookDatabase = value;
      }
      public static AppSettings ApplicationSettings {
         get => settings;
         set => settings = value;
      }
      /// <summary>
      /// Null until assigned, so reads before setup return null.
      /// </summary>
      private static AppSettings settings = null;
   }
}
