/*
 * Holds the application's persisted configuration: a root AppSettings object with nested groups
 * for GUI layout, the FaceBook reader, RSS, notification popups and database backups, each filling
 * in its defaults in its constructor. LoadSettings picks the shared or per-user settings.dat,
 * reads it with a DataContractSerializer and stores the result in CoreShared.ApplicationSettings.
 * When the file is absent or unreadable it falls back to a fresh default instance. SaveSettings
 * writes an instance back to the path its own Location selects. Because every class here is
 * [Serializable], the serializer works on fields and runs no constructors, so defaults reach only
 * newly created instances.
 */
namespace FBReader.Core
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Windows.Input;
	using System.Windows.Forms;

	using Aggregator.Core;

	using FBReader.Util;

	using Key = System.Windows.Input.Key;

	/// <summary>
	/// Stored as a whole through CreateSerializer's DataContractSerializer. As a [Serializable]
	/// type without a data contract, its fields, including auto-property backing fields, make up
	/// the stored form.
	/// </summary>
	[Serializable]
	public class AppSettings
	{
		/// <summary>
		/// Kept only in this object. The nested FaceBookSettings and RSSSettings hold their own
		/// location values, so changing this one after construction does not move their database or
		/// feed files.
		/// </summary>
		private FileLocations _location;

		/// <summary>
		/// Each User, or common for all users
		/// </summary>
		public FileLocations Location 
		{ 
			get
			{
				return this._location;
			}
			set
			{
				this._location = value;
			}
		}

		/// <summary>
		/// Gets app settings path
		/// </summary>
		public string SettingsFilePath
		{
			get
			{
				// ForAllUsers resolves against Environment.CurrentDirectory at the moment of the
				// call, so one instance can yield different paths if the working directory changes
				// between load and save.
				if (Location == FileLocations.ForAllUsers)
					return Path.Combine(Environment.CurrentDirectory, "settings.dat");
				
				// Any other location maps to settings.dat in a fixed folder under the profile's
				// AppData\local. LoadSettings builds the same two paths itself from its perUser
				// flag, so the two must be kept in step.
				return Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
						"AppData\\local\\Contoso FaceBook Reader\\settings.dat");
			}
		}

		/// <summary>
		/// Gets or sets current user gui settings.
		/// </summary>
		public AppSettings.GUISettings AppGUISettings
		{
			// The setter is protected, so outside code can change the members but not swap the
			// instance. Deserialization still fills it, because it writes the backing field
			// directly.
			get;
			protected set;
		}

		/// <summary>
		/// Gets or sets current user FaceBook settings.
		/// </summary>
		public AppSettings.FaceBookSettings AppFaceBookSettings
		{
			get;
			protected set;
		}

		public bool IsLaterVersionRun
		{
			get;
			set;
		}

		public bool IsReadInboxMessage
		{
			get;
			set;
		}

		public bool DBUpdated
		{
			get;
			set;
		}

		public bool IsPostingMsgShowed
		{
			get;
			set;
		}

		public bool IsPostingAllow
		{
			get;
			set;
		}

		public bool IsListInitialized
		{
			get;
			set;
		}

		public bool IsAllMarkedAsread
		{
			get;
			set;
		}

		public bool IsNotesInitialized
		{
			get;
			set;
		}

		public bool IsFavoritesBoolInitialized
		{
			get;
			set;
		}

		public AppSettings.RSSSettings AppRSSSetings
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets which item to show in notify windows.
		/// </summary>
		public AppSettings.NotifyItems NotifyFields
		{
			get;
			set;
		}

		public bool IsInboxSetforOneDisplay
		{
			get;
			set;
		}

		public bool UseDiffrentBrowser
		{
			get;
			set;
		}

		public string DiffrentBrowserPath
		{
			get;
			set;
		}

		public bool UseUIPasswordProtection
		{
			get;
			set;
		}

		public string UIPassword
		{
			get;
			set;
		}

		public bool EnableAutomaticUILock
		{
			get;
			set;
		}

		public int UIMinutesToLock
		{
			get;
			set;
		}

		public bool IsUILocked
		{
			get;
			set;
		}

		public bool EnableUILockHotKeys
		{
			get;
			set;
		}

		public bool EnableUILockHotKey1
		{
			get;
			set;
		}

		public bool EnableUILockHotKey2
		{
			get;
			set;
		}

		public Key UILockHotKey1
		{
			get;
			set;
		}

		public Key UILockHotKey2
		{
			get;
			set;
		}

		public bool EnableTrayIconHideShowHotKey
		{
			get;
			set;
		}

		public bool EnableTrayIconHotKey1
		{
			get;
			set;
		}

		public bool EnableTrayIconHotKey2
		{
			get;
			set;
		}

		public Key UITrayIconHotKey1
		{
			get;
			set;
		}

		public Key UITrayIconHotKey2
		{
			get;
			set;
		}

		public bool LimitNumberOfDisplayedInNotificationWindows
		{
			get;
			set;
		}

		public bool MarkPostsAsReadAfterShownInNotificationWindows
		{
			get;
			set;
		}

		/// <summary>
		/// A Byte, so the stored count is limited to 0 through 255. The constructor starts it at 1.
		/// </summary>
		public Byte TotalDisplayedInNotificationWindows
		{
			get;
			set;
		}

		public float IgnoreCountingDisplayedTime
		{
			get;
			set;
		}

		public Boolean DoIgnoreCountingDisplayedTime
		{
			get;
			set;
		}

		public Boolean EnableLocalization
		{
			get;
			set;
		}

		/// <summary>
		/// Not set by the constructor, so it stays null until assigned. A stored TimeZoneInfo is
		/// why CreateSerializer registers the adjustment-rule, transition-time and DayOfWeek known
		/// types.
		/// </summary>
		public TimeZoneInfo LocalTimeZone
		{
			get;
			set;
		}

		/// <summary>
		/// Starts at -1, which lies outside the range of any zero-based index.
		/// </summary>
		public int LocalTimeZoneIndex
		{
			get;
			set;
		}

		public AppSettings.DBSettings DbSettings
		{
			get;
			set;
		}

		public Boolean DontSaveOnExit
		{
			get;
			set;
		}

		public AppSettings() 
		{
			// Location is assigned before the nested FaceBookSettings and RSSSettings are created,
			// because each receives its value at construction.
			DbSettings = new DBSettings();
			Location = FileLocations.ForAllUsers;			
			// The named argument passes 240, the same as the parameter's own default. The other
			// two panel widths take their defaults of 240 and 400.
			AppGUISettings = new GUISettings(mainRSSFormLeftPanelWidthValue: 240);
			AppFaceBookSettings = new FaceBookSettings(Location);
			AppRSSSetings = new RSSSettings(Location);
			NotifyFields = new NotifyItems();
			IsAllMarkedAsread = false;
			IsFavoritesBoolInitialized = true;
			// Stored as a float: 0.5 here, paired with DoIgnoreCountingDisplayedTime, which starts
			// as true.
			IgnoreCountingDisplayedTime = .5f;
			MarkPostsAsReadAfterShownInNotificationWindows = false;
			TotalDisplayedInNotificationWindows = 1;
			DoIgnoreCountingDisplayedTime = true;
			IsPostingAllow = true;
			EnableLocalization = false;
			LocalTimeZoneIndex = -1;
		}

		/// <summary>
		/// Sets users file name. After setting this property -> all other field are suppoesed to be leave unchanged.
		/// </summary>
		public void SetUserFileName(string filename)
		{
			// Touches only the FaceBook group; RSSSettings.UserFileName is left as it is.
			this.AppFaceBookSettings.UserFileName = filename;
		}

		private static DataContractSerializer CreateSerializer()
		{
			// A new serializer is built on each call. The extra known types are those reached
			// while serializing a TimeZoneInfo value: its adjustment rules, their transition times
			// and DayOfWeek. Without them the serializer would not recognise those types when it
			// meets them.
			return new DataContractSerializer(typeof(AppSettings), new Type[] {
				typeof(TimeZoneInfo.AdjustmentRule[]),
				typeof(TimeZoneInfo.AdjustmentRule),
				typeof(TimeZoneInfo.TransitionTime),
				typeof(DayOfWeek)
			});
		}

		/// <summary>
		/// Loads the settings from files.
		/// </summary>
		/// <returns>AppSettings loaded from file if exist, New AppSettings instance otherwise.</returns>
		public static AppSettings LoadSettings(bool perUser, bool suppressError = false)
		{
			// The path choice depends only on perUser, not on any stored Location. A loaded object
			// carries whatever Location it was saved with.
			string filename =  Path.Combine(Environment.CurrentDirectory, "settings.dat");
			if (perUser)
				filename = Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
						"AppData\\local\\Contoso FaceBook Reader\\settings.dat");
			
			DataContractSerializer serializer = CreateSerializer();
			// A missing file is not treated as an error. The else branch returns a default
			// instance without showing any message.
			if (File.Exists(filename))
			{
				try
				{
					using (var file = File.Open(filename, FileMode.Open, FileAccess.Read)) 
					{
						// The shared CoreShared.ApplicationSettings is set before returning, so
						// callers can use either the return value or the shared field. No
						// constructor runs here, so values absent from the file come back as zero,
						// false or null rather than constructor defaults.
						CoreShared.ApplicationSettings = (AppSettings)serializer.ReadObject(file);
						return CoreShared.ApplicationSettings;
					}
				}
				catch (Exception te)
				{
					// Any exception from opening or reading is reported through
					// MessageShow.ShowException, with suppressError passed along, and loading
					// continues with defaults. The unreadable file stays on disk until
					// SaveSettings next writes the same path.
					MessageShow.ShowException("AppSettingsLoader", te, suppressError);
					// The object initializer runs after the constructor, so the outer Location
					// ends up matching perUser.
					CoreShared.ApplicationSettings = new AppSettings { Location = perUser ? FileLocations.PerUser : FileLocations.ForAllUsers };
					return CoreShared.ApplicationSettings;
				}

			}
			else
			{				
				CoreShared.ApplicationSettings = new AppSettings { Location = perUser ? FileLocations.PerUser : FileLocations.ForAllUsers };
				return CoreShared.ApplicationSettings;
			}
		}

		/// <summary>
		/// Saves the Settings to File.
		/// </summary>
		/// <param name="settings">AppSettings To save.</param>
		public static void SaveSettings(AppSettings settings, bool suppressError = false) 
		{
			DataContractSerializer serializer = CreateSerializer();
			// The target path comes from the instance's own Location, not from how it was loaded,
			// so changing Location before saving moves the file.
			string file = settings.SettingsFilePath;
			
			string path = Path.GetDirectoryName(file);
			try {
				// GetDirectoryName yields null for a root path. In that case, or when the folder
				// already exists, nothing is created. CreateDirectory also builds any missing
				// parent folders, which the first per-user save needs.
				if (!(path == null || Directory.Exists(path)))
				{
					Directory.CreateDirectory(path);
				}

				// FileMode.Create truncates an existing file, so the whole settings object is
				// rewritten each time.
				using (var s = File.Open(file, FileMode.Create, FileAccess.ReadWrite))
				{
					serializer.WriteObject(s, settings);
				}
			}
			catch (SerializationException ex) {
				// Only SerializationException is caught and reported here. Errors from creating
				// the folder or opening the file are not caught and reach the caller.
				MessageShow.ShowException("AppSettingsSave", ex, suppressError);
			}
		}

		public enum FileLocations 
		{
			/// <summary>
			/// ForAllUsers is the enum's zero value, so a field left unset, or missing from a
			/// stored file, reads as ForAllUsers.
			/// </summary>
			ForAllUsers = 0, PerUser = 1
		}

		/// <summary>
		/// Window layout, column, notification and shortcut preferences. The constructor sets each
		/// default and then builds the column tables through SetDefaultColumns.
		/// </summary>
		[Serializable]
		public class GUISettings 
		{
			public GUISettings(int mainRSSFormLeftPanelWidthValue = 240, int mainFormLeftTopPanelWidth = 240, int mainFormRightPanelWidth = 400)
			{
				this.MainFormLeftPanelWidth = mainRSSFormLeftPanelWidthValue;
				this.MainFormLeftTopPanelWidth = mainFormLeftTopPanelWidth;
				this.MainFormRightPanelWidth = mainFormRightPanelWidth;
				MarkPostAsReadOnRead = false;
				RemovePostFromListAfterRead = false;
				ShowTaskbarIcon = true;
				MarkUnreadPostsWithBold = false; // because, Bolding get very slow when updating. so better set it as false by default
				MarkUnreadPostWithBackgroundColor = true;
				ShowUnreadCountStakeHoldersOnGroups = true;
				HideLeftLists = false;
				UnreadPostBackgroundColor = System.Drawing.Color.Aqua;
				Showpreviews = true;
				PreviewsCounts = 5;
				NotificationPopUpSettings = new NotificationWindowsSettings();
				ShowNotificationWindowToast = true;
				HideStandardToast = true;
				ShowLargeUserImage = false;
				IngoreSpecificPosts = false;
				DontShowNotificationWhenFullScreenMode = true;
				// SetDefaultColumns writes only the five column dictionaries, so its position
				// among the other assignments has no effect.
				SetDefaultColumns();
				LoadPostInIntrenalBrowser = false;
				AutoFullModeView = true;
				HideAds = false;
				UseShortcuts = true;
				UseShortcutsFullScreenMode = true;
				// These are Windows Forms Keys, while AppSettings uses the WPF Key enum for its
				// hotkeys. The two enums are separate types with different values and cannot be
				// swapped.
				ShortcutFullScreenModeKey1 = Keys.Control;
				ShortcutFullScreenModeKey2 = Keys.F;
				ShortcutRefreshPosts = Keys.F9;
				UseShortcutsFullScreenModeKey1 = true;
				// Of the two full-screen shortcut keys, only the first starts enabled.
				UseShortcutsFullScreenModeKey2 = false;
				UseShortcutRefreshPosts = true;
			}

			/// <summary>
			/// Replaces all five column dictionaries with new ones. Calling it on a loaded instance
			/// discards any saved visibility, header text and width.
			/// </summary>
			public void SetDefaultColumns()
			{
				#region IPost properties

				// Keys come from member-access lambdas rather than string literals. The From key
				// is built from a nested member path, FromStakeHolder.Name.
				var Read = Reflection.GetPropertyName<IPost, bool>(itm => itm.Read);
				var Created = Reflection.GetPropertyName<IPost, string>(itm => itm.Created);
				var FollowUp = Reflection.GetPropertyName<IPost, bool>(itm => itm.FollowUp);
				var AddedDate = Reflection.GetPropertyName<IPost, DateTime>(itm => itm.AddedDate);
				var From = Reflection.GetPropertyName<IPost, string>(itm => itm.FromStakeHolder.Name);
				var CreatedDateLocalized = Reflection.GetPropertyName<IPost, DateTime>(itm => itm.CreatedOrUpdatedDateLocalized);
				var Date = Reflection.GetPropertyName<IPost, string>(itm => itm.CreatedOrUpdatedDate);
				var Belongsto = Reflection.GetPropertyName<IPost, FacebookStakeholder>(itm => itm.Belongsto);
				var Post = Reflection.GetPropertyName<IPost, string>(itm => itm.Title);
				#endregion

				// A collection initializer calls Add, so if two lambdas produced the same key this
				// would throw ArgumentException. Each ColumnData holds a visible flag, header text
				// and size; only Post uses -1 as its size.
				PostColumnsVisibleStatus = new Dictionary<string, ColumnData>() {
				    { Belongsto, new ColumnData(true, "Belongs To", 120) },
				    { Read, new ColumnData(true, "Publish date", 90) },
					{ From, new ColumnData(true, "From", 75) },
					{ Created, new ColumnData(false, "Created", 90) },
				    { FollowUp, new ColumnData(false, "Later Read?", 115) },
					{ AddedDate, new ColumnData(false, "Added Date?", 140) },
					{ Date, new ColumnData(false, "Date", 90) },
					{ CreatedDateLocalized, new ColumnData(true, "Localized Date", 150) },
					{ Post, new ColumnData(true, "Post", -1) }
				};

				#region IMailPost properties

				var InboxPostFrom = Reflection.GetPropertyName<IMailPost, FacebookStakeholder>(itm => itm.From);
				var InboxCustomParticipants = Reflection.GetPropertyName<IMailPost, string>(itm => itm.CustomParticipants);
				var InboxMessage = Reflection.GetPropertyName<IMailPost, string>(itm => itm.Message);
				var InboxUpdate = Reflection.GetPropertyName<IMailPost, DateTime>(itm => itm.Update);
				var InboxTotalUnread = Reflection.GetPropertyName<IMailPost, int>(itm => itm.TotalUnread);

				#endregion

				InboxColumnsVisibleStatus = new Dictionary<string, ColumnData>() {
				    { InboxPostFrom, new ColumnData(true, "From", 120) },
				    { InboxCustomParticipants, new ColumnData(true, "Participants", 120) },
					{ InboxMessage, new ColumnData(true, "Message", 200) },
					{ InboxUpdate, new ColumnData(true, "Update", 130) },
					{ InboxTotalUnread, new ColumnData(true, "TotalUnread", 130) }
				};

				#region CommentPost properties

				var UnreadCommentsCount = Reflection.GetPropertyName<CommentPost, int>(itm => itm.UnreadCommentsCount);
				#endregion

				// Reuses the post keys with Read and From hidden, and adds UnreadCommentsCount
				// from CommentPost. The keys are strings, and each table gets its own ColumnData
				// objects.
				MonitorColumnsVisibleStatus = new Dictionary<string, ColumnData>() {
				    { Belongsto, new ColumnData(true, "Belongs To", 120) },
				    { Read, new ColumnData(false, "Publish date", 90) },
					{ From, new ColumnData(false, "From", 75) },
					{ Created, new ColumnData(false, "Created", 90) },
				    { FollowUp, new ColumnData(false, "Later Read?", 115) },
					{ AddedDate, new ColumnData(false, "Added Date?", 140) },
					{ Date, new ColumnData(false, "Date", 90) },
					{ CreatedDateLocalized, new ColumnData(true, "Localized Date", 150) },
					{ Post, new ColumnData(true, "Post", -1) },
					{ UnreadCommentsCount, new ColumnData(true, "Unread Comments", 130) }
				};

				#region IRSSPost properties

				var RSSTitle = Reflection.GetPropertyName<IRSSPost, string>(itm => itm.Title);
				var RSSFeedName = Reflection.GetPropertyName<IRSSPost, string>(itm => itm.FeedName);
				var RSSDate = Reflection.GetPropertyName<IRSSPost, DateTime?>(itm => itm.Date);
				var RSSRead = Reflection.GetPropertyName<IRSSPost, bool>(itm => itm.Read);
				var RSSAddedDate = Reflection.GetPropertyName<IRSSPost, DateTime>(itm => itm.AddedDate);
				var RSSFollowUp = Reflection.GetPropertyName<IRSSPost, bool>(itm => itm.FollowUp);
				#endregion

				// The notifications and RSS tables hold identical entries but are built as
				// separate dictionaries. A change to one list's columns leaves the other
				// untouched.
				NotificationsColumnsVisibleStatus = new Dictionary<string, ColumnData>() {
					{ RSSTitle, new ColumnData(true, "Title", 140) },
					{ RSSFeedName, new ColumnData(true, "FeedName", 150) },
					{ RSSDate, new ColumnData(true, "Date", 150) },
					{ RSSRead, new ColumnData(false, "Read", 75) },
					{ RSSAddedDate, new ColumnData(false, "AddedDate", 120) },
					{ RSSFollowUp, new ColumnData(false, "FollowUp", 100) },
				};


				RSSColumnsVisibleStatus = new Dictionary<string, ColumnData>() {
					{ RSSTitle, new ColumnData(true, "Title", 140) },
					{ RSSFeedName, new ColumnData(true, "FeedName", 150) },
					{ RSSDate, new ColumnData(true, "Date", 150) },
					{ RSSRead, new ColumnData(false, "Read", 75) },
					{ RSSAddedDate, new ColumnData(false, "AddedDate", 120) },
					{ RSSFollowUp, new ColumnData(false, "FollowUp", 100) },
				};
			}

			public int MainFormLeftPanelWidth
			{
				get;
				set;
			}

			public int MainFormLeftTopPanelWidth
			{
				get;
				set;
			}

			public int MainFormRightPanelWidth
			{
				get;
				set;
			}

			/// <summary>
			/// Not set by the constructor, so it starts false.
			/// </summary>
			public Boolean ManualColumnsSize
			{
				get;
				set;
			}

			public Dictionary<string, ColumnData> PostColumnsVisibleStatus
			{
				get;
				set;
			}

			public Dictionary<string, ColumnData> InboxColumnsVisibleStatus
			{
				get;
				set;
			}

			public Dictionary<string, ColumnData> MonitorColumnsVisibleStatus
			{
				get;
				set;
			}

			public Dictionary<string, ColumnData> NotificationsColumnsVisibleStatus
			{
				get;
				set;
			}

			public Dictionary<string, ColumnData> RSSColumnsVisibleStatus
			{
				get;
				set;
			}

			public bool MarkPostAsReadOnRead
			{
				get;
				set;
			}

			public bool ShowTaskbarIcon
			{
				get;
				set;
			}

			public bool ShowUnreadCountStakeHoldersOnGroups
			{
				get;
				set;
			}

			public bool RemovePostFromListAfterRead
			{
				get;
				set;
			}

			public bool MarkUnreadPostsWithBold
			{
				get;
				set;
			}

			public bool MarkUnreadPostWithBackgroundColor
			{
				get;
				set;
			}

			public Color UnreadPostBackgroundColor
			{
				get;
				set;
			}

			/// <summary>
			/// LastSourceLang and LastDestinationLang are not set by the constructor and start as
			/// null.
			/// </summary>
			public String LastSourceLang
			{
				get;
				set;
			}

			public String LastDestinationLang
			{
				get;
				set;
			}
			
			public Boolean HideLeftLists
			{
				get;
				set;
			}

			public bool Showpreviews
			{
				get;
				set;
			}

			public int PreviewsCounts
			{
				get;
				set;
			}

			/// <summary>
			/// A public field rather than a property. Under [Serializable] both are stored the same
			/// way, as fields.
			/// </summary>
			public bool DontShowNotificationWhenFullScreenMode;

			public Boolean ShowNotificationWindowToast
			{
				get;
				set;
			}

			public bool HideStandardToast
			{
				get;
				set;
			}

			public NotificationWindowsSettings NotificationPopUpSettings
			{
				get;
				set;
			}

			public Boolean ShowLargeUserImage
			{
				get;
				set;
			}

			public Boolean IngoreSpecificPosts
			{
				get;
				set;
			}

			public bool LoadPostInIntrenalBrowser { get; set; }

			public bool AutoFullModeView { get; set; }

			public bool HideAds { get; set; }

			public bool UseShortcuts { get; set; }

			public bool UseShortcutsFullScreenMode { get; set; }

			public bool UseShortcutsFullScreenModeKey1 { get; set; }

			public bool UseShortcutsFullScreenModeKey2 { get; set; }

			public Keys ShortcutFullScreenModeKey1 { get; set; }

			public Keys ShortcutFullScreenModeKey2 { get; set; }

			public Keys ShortcutRefreshPosts { get; set; }

			public bool UseShortcutRefreshPosts { get; set; }

			[Serializable]
			public class ColumnData
			{
				public Boolean Visible { get; set; }

				public String HeaderText { get; set; }

				public Int32 Size { get; set; }

				/// <summary>
				/// There is no parameterless constructor. DataContractSerializer does not need one,
				/// because it calls no constructor when reading.
				/// </summary>
				public ColumnData(Boolean visible, String headerText, Int32 size)
				{
					this.Visible = visible;
					this.HeaderText = headerText;
					this.Size = size;
				}
			}
		}

		/// <summary>
		/// Reader switches, refresh intervals and fetch limits. The database path follows this
		/// group's own Location.
		/// </summary>
		[Serializable]
		public class FaceBookSettings 
		{
			/// <summary>
			/// This interval is used to read notifications
			/// </summary>
			private Int32 _intervalNotifications;

			public int IntervalMinutesNotifications
			{
				get
				{
					// Clamped on both sides. The setter stores at least 2, and the getter also
					// lifts anything below 2, so a field left at 0 by deserialization reads as 2.
					// For example, setting 1 stores 2, while setting 10 stores and returns 10.
					return _intervalNotifications < 2 ? 2 : _intervalNotifications;
				}
				set
				{
					_intervalNotifications = value < 2 ? 2 : value;
				}
			}

			/// <summary>
			/// This interval is used to read Inbox
			/// </summary>
			private Int32 _intervalInbox;

			public int IntervalMinutesInbox
			{
				get
				{
					return _intervalInbox < 2 ? 2 : _intervalInbox;
				}
				set
				{
					_intervalInbox = value < 2 ? 2 : value;
				}
			}

			private Int32 _interval;

			public int IntervalMinutes
			{
				get
				{
					// Same two-minute floor as the other intervals. The constructor writes 15
					// straight into the field, bypassing this setter.
					return _interval < 2 ? 2 : _interval;
				}
				set
				{
					_interval = value < 2 ? 2 : value;
				}
			}

			/// <summary>
			/// These initializers run only for new instances. The constructor then sets this limit
			/// to 50 again and the news-feed limit to 500, overriding its 50.
			/// </summary>
			private Int32 maximumUserPostsReadingInRefresh = 50;

			private Int32 maximumNewFeedPostsReadingInRefresh = 50;

			public string FileName
			{
				get
				{
					// Database.dat either in the working directory or in the same per-user folder
					// as settings.dat, chosen by this group's Location.
					if (Location == FileLocations.ForAllUsers)
						return Path.Combine(Environment.CurrentDirectory, "Database.dat");
				
					return Path.Combine(
						Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
							"AppData\\local\\Contoso FaceBook Reader\\Database.dat");
				}
			}

			/// <summary>
			/// Null until SetUserFileName or another caller assigns it.
			/// </summary>
			private string _userFileName = null;

			public string UserFileName
			{
				get
				{
					return this._userFileName;
				}
				set
				{
					this._userFileName = value;
				}
			}

			public bool SaveOnEveryRefresh
			{
				get;
				set;
			}

			public bool NotifyOnErrors
			{
				get;
				set;
			}

			public bool EnabledReader
			{
				get;
				set;
			}

			public bool EnabledNotificationReader
			{
				get;
				set;
			}

			public bool EnabledPagesNotificationReader
			{
				get;
				set;
			}

			public bool EnabledInboxReader
			{
				get;
				set;
			}

			public bool HidePagesNotificationTab
			{
				get;
				set;
			}

			/// <summary>
			/// Each User, or common for all users
			/// </summary>
			private FileLocations _location;

			public FileLocations Location 
			{ 
				get
				{
					return this._location;
				}
				set
				{
					this._location = value;
				}
			}

			public bool IncrementalSearch
			{
				get;
				set;
			}

			public bool ReadCommentsOnCreation
			{
				get;
				set;
			}

			// news feed settings
			public Boolean IsLikeMe
			{
				get;
				set;
			}

			public bool IsPostIdentityContent
			{
				get;
				set;
			}

			public bool IsPostIdentityContentPages
			{
				get;
				set;
			}

			public bool DeleteOldPosts
			{
				get;
				set;
			}

			public bool FavoriteRefreshWall
			{
				get;
				set;
			}

			public bool FavoriteRefreshPhotos
			{
				get;
				set;
			}

			public bool FavoriteRefreshStatuses
			{
				get;
				set;
			}

			public bool FavoriteRefreshLikes
			{
				get;
				set;
			}

			public bool FavoriteRefreshNotes
			{
				get;
				set;
			}

			public bool OverrideSpecificUsersForFavorites
			{
				get;
				set;
			}

			public bool EnabledSubscriptionsReader
			{
				get;
				set;
			}

			/// <summary>
			/// Set to 10 by the constructor; no range is enforced.
			/// </summary>
			public int GlobalDaysToMonitor
			{
				get;
				set;
			}

			private int _intervalSubscriptions;

			public int IntervalMinutesSubscriptions
			{
				get
				{
					// The constructor does not set this interval. A new instance therefore holds 0
					// in the field, and the getter reports 2.
					return _intervalSubscriptions < 2 ? 2 : _intervalSubscriptions;
				}
				set
				{
					_intervalSubscriptions = value < 2 ? 2 : value;
				}
			}
			
			public Boolean GoToLinkDirectly
			{
				get;
				set;
			}

			public Int32 MaximumUserPostsReadingInRefresh
			{ 
				get
				{
					return maximumUserPostsReadingInRefresh;
				}
				set
				{
					maximumUserPostsReadingInRefresh = value;
				}
			}

			public Int32 MaximumNewFeedPostsReadingInRefresh
			{ 
				get
				{
					return maximumNewFeedPostsReadingInRefresh;
				}
				set
				{
					maximumNewFeedPostsReadingInRefresh = value;
				}
			}

			public bool DontSavePostOnExit
			{
				get;
				set;
			}

			public FaceBookSettings(FileLocations location)
			{
				// Interval fields are written directly, bypassing the setters. The values 15, 5
				// and 5 already lie above the two-minute floor.
				Location = location;
				GlobalDaysToMonitor = 10;
				SaveOnEveryRefresh = false;
				NotifyOnErrors = false;
				EnabledReader = true;
				EnabledNotificationReader = false;
				EnabledPagesNotificationReader = false;
				EnabledInboxReader = true;
				HidePagesNotificationTab = false;
				IncrementalSearch = false;
				ReadCommentsOnCreation = false;
				IsPostIdentityContent = false;
				IsPostIdentityContentPages = false;
				DeleteOldPosts = false;
				_interval = 15;
				_intervalNotifications = 5;
				_intervalInbox = 5;
				FavoriteRefreshWall = true;
				FavoriteRefreshPhotos = true;
				FavoriteRefreshStatuses = true;
				FavoriteRefreshLikes = true;
				FavoriteRefreshNotes = true;
				GoToLinkDirectly = true;
				MaximumUserPostsReadingInRefresh = 50;
				MaximumNewFeedPostsReadingInRefresh = 500;
				DontSavePostOnExit = false;
			}
		}


		/// <summary>
		/// Feed reader settings, with their own Location and file path. The interval setter raises
		/// values below 2 to 2, and the getter returns the stored field unchanged.
		/// </summary>
		[Serializable]
		public class RSSSettings 
		{
			private Int32 _interval;

			public int IntervalMinutes
			{
				get
				{
					return _interval;
				}
				set
				{
					_interval = value < 2 ? 2 : value;
				}
			}

			public string FileName
			{
				get
				{
					// RSS Feeds.dat either in the working directory or in the per-user folder. The
					// verbatim string gives the same separators as the escaped paths used
					// elsewhere.
					if (Location == FileLocations.ForAllUsers)
						return Path.Combine(Environment.CurrentDirectory, "RSS Feeds.dat");
				
					return Path.Combine(
						Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
							@"AppData\local\Contoso FaceBook Reader\RSS Feeds.dat");
				}
			}

			private string _userFileName = null;

			public string UserFileName
			{
				get
				{
					return this._userFileName;
				}
				set
				{
					this._userFileName = value;
				}
			}

			public bool SaveRSSFeedsOnEveryRefresh
			{
				get;
				set;
			}

			public bool NotifyOnRSSErrors
			{
				get;
				set;
			}

			public bool EnabledRSSReader
			{
				get;
				set;
			}

			/// <summary>
			/// Each User, or common for all users
			/// </summary>
			private FileLocations _location;

			public FileLocations Location 
			{ 
				get
				{
					return this._location;
				}
				set
				{
					this._location = value;
				}
			}

			public bool IncrementalSearch
			{
				get;
				set;
			}

			public RSSSettings(FileLocations location)
			{
				Location = location;
				SaveRSSFeedsOnEveryRefresh = true;
				NotifyOnRSSErrors = false;
				EnabledRSSReader = false;
				IncrementalSearch = false;
				// Goes through the setter, so the two-minute floor applies; 30 passes through
				// unchanged.
				IntervalMinutes = 30;
			}
		}

		/// <summary>
		/// Shows app items when data is updated.
		/// </summary>
		[Serializable]
		public class NotifyItems 
		{	
			/// <summary>
			/// Indicates whether to show inbox notifications.
			/// </summary>
			public Boolean ShowInbox
			{
				get;
				set;
			}

			/// <summary>
			/// Indicates whether to show notifications notifications.
			/// </summary>
			public Boolean ShowNotifications
			{
				get;
				set;
			}

			/// <summary>
			/// Indicates whether to show news feed notifications.
			/// </summary>
			public Boolean ShowNewsFeed
			{
				get;
				set;
			}

			/// <summary>
			/// Indicates whether to show statuses notifications.
			/// </summary>
			public Boolean ShowStatuses
			{
				get;
				set;
			}

			/// <summary>
			/// Indicates whether to show photos notifications.
			/// </summary>
			public Boolean ShowPhotos
			{
				get;
				set;
			}

			/// <summary>
			/// Indicates whether to show likes notifications.
			/// </summary>
			public Boolean ShowLikes
			{
				get;
				set;
			}

			/// <summary>
			/// Indicates whether to show monitored posts notifications.
			/// </summary>
			public Boolean ShowMonitoredPosts
			{
				get;
				set;
			}

			public NotifyItems()
			{
				// Every category starts enabled. An instance read from a file that lacks one of
				// these fields gets false for it, because the constructor is skipped.
				ShowInbox = true;
				ShowNewsFeed = true;
				ShowNotifications = true;
				ShowStatuses = true;
				ShowPhotos = true;
				ShowLikes = true;
				ShowMonitoredPosts = true;
			}
		}

		/// <summary>
		/// Appearance and behaviour of the notification popup windows.
		/// </summary>
		[Serializable]
		public class NotificationWindowsSettings 
		{
			public NotificationWindowsSettings()
			{
				// Delay, AnimationInterval, AnimationDuration and GradientPower are plain ints,
				// and no unit or range is enforced here.
				Delay = 3000;
				AnimationInterval = 10;
				AnimationDuration = 500;
				ScrollInOut = true;
				ContentColor = Color.Black;
				TitleColor = Color.Blue;
				BodyColor = Color.Aqua;
				GradientPower = 1600;
				PopupPosition = Position.Right;
				OpenSummaryFormOnClick = false;
				TitleText = "Facebook News Feed Reader";
			}

		    /// <summary>
		    /// Position.Right is the enum's zero value, so a field left unset also reads as Right.
		    /// </summary>
		    public Position PopupPosition { get; set; }

		    /// <summary>
		    /// Gets or sets the time that the popup will waites before session Close
		    /// </summary>
		    public int Delay { get; set; }

		    /// <summary>
		    /// Gets or sets the speed at whitch the popup is moved
		    /// </summary>
		    public int AnimationInterval { get; set; }

		    /// <summary>
		    /// Gets or sets the time it takes to fully show the popup
		    /// </summary>
		    public int AnimationDuration { get; set; }

		    /// <summary>
		    /// Gets or sets whether animation goes is in and out
		    /// </summary>
		    public bool ScrollInOut { get; set; }

		    /// <summary>
		    /// Gets or sets the color of the title text
		    /// </summary>
		    public Color TitleColor { get; set; }

		    /// <summary>
		    /// Gets or sets the power of the gradient colors
		    /// </summary>
		    public int GradientPower { get; set; }

		    /// <summary>
		    /// Gets or sets the popup Title text
		    /// </summary>
		    public string TitleText { get; set; }

		    /// <summary>
		    /// Gets or sets the color of the content text
		    /// </summary>
		    public Color ContentColor { get; set; }

		    /// <summary>
		    /// Gets or sets the body color
		    /// </summary>
		    public Color BodyColor { get; set; }

		    public Boolean OpenSummaryFormOnClick { get; set; }

		    /// <summary>
		    /// Not set by the constructor, so it starts at 0.
		    /// </summary>
		    public Int32 DisplayScreenIndex { get; set; }
		}

		/// <summary>
		/// Determine the position of the popup
		/// </summary>
		public enum Position
		{
		    /// <summary>
		    /// Bottom Right
		    /// </summary>
		    Right,
		    /// <summary>
		    /// Bottom Left
		    /// </summary>
		    Left
		}
		/// <summary>
		///  Database settings.
		/// </summary>
		[Serializable]
		public class DBSettings
		{
			/// <summary>
			///  Gets or sets BackupDaysValue.
			/// </summary>
			public int BackupDaysValue
			{
				get;
				set;
			}

			/// <summary>
			///  Gets or sets BackupDays.
			/// </summary>
			public Boolean BackupDays
			{
				get;
				set;
			}

			/// <summary>
			///  Gets or sets BackupFileSizeValue.
			/// </summary>
			public int BackupFileSizeValue
			{
				get;
				set;
			}

			/// <summary>
			///  Gets or sets BackupFileSize.
			/// </summary>
			public Boolean BackupFileSize
			{
				get;
				set;
			}

			/// <summary>
			///  Gets or sets BackupPostCountValue.
			/// </summary>
			public int BackupPostCountValue
			{
				get;
				set;
			}

			/// <summary>
			///  Gets or sets BackupPostCount.
			/// </summary>
			public Boolean BackupPostCount
			{
				get;
				set;
			}

			/// <summary>
			///  Gets or sets DeletePostsAfterBackup.
			/// </summary>
			public Boolean DeletePostsAfterBackup
			{
				get;
				set;
			}

			/// <summary>
			///  Gets or sets LastBackup.
			/// </summary>
			public DateTime LastBackup
			{
				get;
				set;
			}

			public Boolean dontAddPostsBeforeBackupTime
			{
				get;
				set;
			}

			public bool AutoSaveDB
			{
				get;
				set;
			}

			public int AutoSaveDBMinutes
			{
				get;
				set;
			}

			public bool IssilenceSave { get; set; }

			public DBSettings()
			{
				// Each Boolean backup option starts false. Its paired Value property still gets a
				// starting number (1, 50 and 8000), so a value is ready once the option is
				// switched on.
				BackupDaysValue = 1;
				BackupDays = false;
				BackupFileSizeValue = 50;
				BackupFileSize = false;
				BackupPostCountValue = 8000;
				BackupPostCount = false;
				DeletePostsAfterBackup = false;
				// DateTime.MinValue is earlier than any real timestamp, so every actual date
				// compares as later than it.
				LastBackup = DateTime.MinValue;
				dontAddPostsBeforeBackupTime = true;
				AutoSaveDB = false;
				AutoSaveDBMinutes = 10;
				// AutoSaveDB starts off, with 10 ready as its interval; IssilenceSave starts true.
				IssilenceSave = true;
			}
		}
	}
}
