/*
 * Represents one followed Facebook profile, page or app. Fetched profile fields live in Columns,
 * and its posts live in a container that LoadFromDisk reads separately from a file named after ID.
 * Timestamps and per-type flags decide when each kind of content is due for a refresh. The full
 * constructor builds LoadFromDisk and empty containers, then fetches the profile and small picture
 * unless told not to. After binary deserialization, OnDeserialization rebuilds LoadFromDisk and an
 * empty post container, because neither is serialized, and clears IsChanged. Category membership
 * is kept in step on both sides through AddToCategory and RemoveFromCategory.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;

using Facebook;

using FBReader.Util;

using Aggregator.Core;
using Aggregator.Data;

using Utils = FBReader.Util.Utils;

namespace FBReader.Core
{
  [Serializable]
  public class FacebookStakeholder : IDeserializationCallback
  {
    /// <summary>
    /// Binary deserialization skips field initializers, so both events start null on a deserialized
    /// holder, which is why LoadFromDisk checks them for null before raising them.
    /// </summary>
    [field: NonSerialized]
    public event EventHandler<HolderLoadArgs> OnsuccessfullLoad = (s, e) => { };

    [field: NonSerialized]
    public event EventHandler<HolderLoadArgs> OnLoadError = (s, e) => { };

    private int monitoredDays;

    /// <summary>
    /// Not serialized; the posts are read back by LoadFromDisk from their own file.
    /// </summary>
    [NonSerialized]
    private FBPostsContainer FBPosts;

    private Image stakeHolderPicture;
    private Image stakeHolderSmallPicture;

    protected string InitialName
    {
      get { return initialName; }
      set
      {
        initialName = value;
        IsChanged = true;
      }
    }

    internal Dictionary<string, dynamic> Columns
    {
      get { return columns; }
      set
      {
        columns = value;
        IsChanged = true;
      }
    }

    private string initialName;
    private Dictionary<string, dynamic> columns;

    /// <summary>
    /// Stamped whenever a small picture is assigned or a picture download is started.
    /// </summary>
    private DateTime LastStakeholderSmallPictureUpdate;

    /// <summary>
    /// Set only after LoadFromDisk has read the posts file; it is not serialized, so a deserialized
    /// holder starts unloaded.
    /// </summary>
    [NonSerialized]
    public bool IsLoaded;

    public string Name
    {
      // Prefers the fetched "name" column, then the name given at construction, then an empty
      // string.
      get { return !string.IsNullOrEmpty(this.FBName) ? this.FBName : InitialName ?? string.Empty; }
    }
    public string FirstName
    {
      get
      {
        // For "Ann Lee" the space sits at index 4, giving "Ann"; a name with no space, or one
        // starting with a space (index 0), is returned whole.
        var spaceIndex = Name.IndexOf(' ');
        return spaceIndex > 0 ? Name.Substring(0, Name.IndexOf(' ')) : Name;
      }
    }

    public string ID { get; protected set; }

    public string FBName
    {
      get { return this.Columns.ContainsKey("name") ? this.Columns["name"].ToString() : string.Empty; }
    }

    public string FBLink
    {
      // Falls back to a profile URL built from ID when the fetched data has no "link" entry;
      // UpdateStakeholderData adds one when it is missing.
      get
      {
        return this.Columns.ContainsKey("link")
            ? this.Columns["link"].ToString()
            : "http://www.facebook.com/" + this.ID;
      }
    }

    public string FBPicture
    {
      get { return this.Columns.ContainsKey("picture") ? this.Columns["picture"].ToString() : string.Empty; }
    }

    public string FBUserName
    {
      get { return this.Columns.ContainsKey("username") ? this.Columns["username"].ToString() : string.Empty; }
    }

    public string FBWebsite
    {
      get { return this.Columns.ContainsKey("website") ? this.Columns["website"].ToString() : string.Empty; }
    }

    public string FBID
    {
      get { return this.Columns.ContainsKey("id") ? this.Columns["id"].ToString() : string.Empty; }
    }

    public long FBLikes
    {
      // The dynamic value is cast to long at run time; a missing key gives 0.
      get { return this.Columns.ContainsKey("likes") ? (long)this.Columns["likes"] : 0; }
    }

    public string FaceBookCategory { get; protected set; }

    public string NameWithLink
    {
      get { return HTMLElements.AddLink(this.Name, string.Format("http://www.facebook.com/{0}?sk=wall", this.ID), null); }
    }

    public bool IsPage
    {
      get { return this.CheckIsPage(); }
    }
    public bool IsUser
    {
      get { return this.CheckIsUser(); }
    }
    public bool IsApp
    {
      get { return this.CheckIsApp(); }
    }

    public bool LoadOnStart { get; set; }

    public PostContainer TempPosts { get; set; }

    public bool IsFavorite { get; set; }
    public bool Disabled { get; set; }
    public bool IsPinned { get; set; }

    public int MonitoredDays
    {
      get { return this.monitoredDays; }
      set
      {
        // IsChanged is set only when the value actually differs.
        if (this.monitoredDays != value)
        {
          this.monitoredDays = value;
          this.IsChanged = true;
        }
      }
    }

    public bool IsMonitored
    {
      // Zero or negative days count as not monitored.
      get { return this.MonitoredDays > 0; }
    }

    public bool IsStillMonitored { get; set; }

    public FBPostsContainer Posts
    {
      get { return FBPosts; }
      internal set { FBPosts = value; }
    }

    public DateTime AddedDate { get; set; }
    public DateTime LastInformationUpdateDate { get; set; }
    public DateTime LastNewsFeedsUpdate { get; set; }
    public DateTime LastWallFeedsUpdate { get; set; }
    public DateTime LastNotesUpdate { get; set; }
    public DateTime LastLikesUpdate { get; set; }
    public DateTime LastPhotosUpdate { get; set; }
    public DateTime LastStatusesUpdate { get; set; }
    public DateTime NewestWallFeed { get; set; }
    public DateTime NewestNotes { get; set; }
    public DateTime NewestLikes { get; set; }
    public DateTime NewestPhotos { get; set; }
    public DateTime NewestStatuses { get; set; }

    public Image Picture
    {
      get { return this.stakeHolderPicture; }
      set { this.stakeHolderPicture = value; }
    }

    public Image SmallPicture
    {
      get { return this.stakeHolderSmallPicture; }
      set
      {
        this.stakeHolderSmallPicture = value;
        this.LastStakeholderSmallPictureUpdate = DateTime.Now;
        IsChanged = true;
      }
    }

    public List<ICategory> BelongsToCategories { get; protected set; }

    #region Monitoring

    public bool RefreshWallFeed { get; set; }
    public bool RefreshPhotos { get; set; }
    public bool RefreshStatuses { get; set; }
    public bool RefreshLikes { get; set; }
    public bool RefreshNotes { get; set; }
    public bool LimitRefreshTime { get; set; }
    public ulong LimitRefreshTimeMinutes { get; set; }
    public int LimitTimeIndex { get; set; }

    public DateTime LastRefreshTime
    {
      get { return this.GetRefreshTime(); }
    }
    public bool RefreshLimitPassed
    {
      get { return this.IsGeneralRefreshLimitPassed(); }
    }

    public bool IsPhotosRefreshNeeded
    {
      get { return this.IsPhotosRefreshLimitPassed(); }
    }

    public bool IsStatusesRefreshNeeded
    {
      get { return this.IsStatusesRefreshLimitPassed(); }
    }

    public bool IsLikesRefreshNeeded
    {
      get { return this.IsLikesRefreshLimitPassed(); }
    }

    public bool IsWallFeedRefreshNeeded
    {
      get { return this.IsWallFeedRefreshLimitPassed(); }
    }

    public bool IsNotesRefreshNeeded
    {
      get { return this.IsNotesRefreshLimitPassed(); }
    }
    #endregion

    public bool IsFriend { get; set; }
    public bool IsChanged { get; set; }
    public bool HasUnreadPosts { get; set; }
    public bool HasMonitoredPosts { get; set; }

    public bool alwaysMonitorPosts { get; set; }

    public bool DoLoadOnStart
    {
      // True if any of the four flags is set, so unread or still-monitored posts force a load even
      // when LoadOnStart is off.
      get { return ((this.LoadOnStart || this.HasUnreadPosts || this.IsStillMonitored)) || this.IsFavorite; }
    }

    public bool ForceMaximum { get; set; }

    [NonSerialized]
    public Action LoadFromDisk;

    public FacebookStakeholder()
    {
    }

    public FacebookStakeholder(string id, string name, string category = null, bool dontReadFromWeb = false, bool dontreadsmallpicture = false)
    {
      // Reads the posts container from primary/<ID>.stk under the current directory, using ID as
      // it is when the action runs. On success it marks the holder loaded, raises
      // OnsuccessfullLoad and then drops all its handlers, so a later load does not notify them
      // again. On failure it raises OnLoadError with the exception and drops those handlers
      // instead.
      LoadFromDisk = () =>
      {
        string fpath = Path.Combine(Environment.CurrentDirectory, "primary", ID + ".stk");

        try
        {
          Stopwatch sw = new Stopwatch();
          sw.Start();
          this.Posts = Utils.DeSerializeBinaryFile<FBPostsContainer>(fpath, false);
          sw.Start();
          IsLoaded = true;

          if (OnsuccessfullLoad != null)
            OnsuccessfullLoad(this,
              new HolderLoadArgs(this, string.Format("Loaded time: {0} seconds", sw.ElapsedMilliseconds / 1000), null));
          OnsuccessfullLoad = null;
        }
        catch (Exception ex)
        {
          if (OnLoadError != null)
            OnLoadError(this, new HolderLoadArgs(this, string.Format("Error loading. Error: {0}", ex.Message), ex));
          OnLoadError = null;
        }
      };
      this.TempPosts = new PostContainer();
      this.FBPosts = new FBPostsContainer();

      // Assigning Columns and InitialName through their properties marks a new holder as changed.
      this.Columns = new Dictionary<string, dynamic>();
      this.BelongsToCategories = new List<ICategory>();
      this.InitialName = name;
      this.ID = id;

      this.FaceBookCategory = category ?? string.Empty;

      this.Disabled = false;

      this.AddedDate = DateTime.Now;
      this.LastInformationUpdateDate = DateTime.Now;

      // The fetch runs inside the constructor, so construction waits on the network unless
      // dontReadFromWeb is true. A fetch failure is caught and shown rather than thrown.
      if (!dontReadFromWeb)
        this.UpdateStakeholderData(dontreadsmallpicture);
    }

    /// <summary>
    /// Returns the latest of the five per-type update times. A type that was never updated holds
    /// DateTime.MinValue and never wins; if all five are unset the result is MinValue, so the limit
    /// check below passes.
    /// </summary>
    private DateTime GetRefreshTime()
    {
      var latest = this.LastWallFeedsUpdate;

      if (this.LastPhotosUpdate > latest)
        latest = this.LastPhotosUpdate;
      if (this.LastStatusesUpdate > latest)
        latest = this.LastStatusesUpdate;
      if (this.LastLikesUpdate > latest)
        latest = this.LastLikesUpdate;
      if (this.LastNotesUpdate > latest)
        latest = this.LastNotesUpdate;

      return latest;
    }

    private bool IsGeneralRefreshLimitPassed()
    {
      // With no limit configured, a refresh is always allowed.
      if (!this.LimitRefreshTime)
        return true;

      var elapsed = DateTime.Now - this.LastRefreshTime;
      // TotalMinutes is compared with the unsigned minute limit: with a 30-minute limit and the
      // last update 20 minutes ago this gives false, and at 30 minutes or more it gives true.
      return elapsed.TotalMinutes >= this.LimitRefreshTimeMinutes;
    }

    /// <summary>
    /// Each per-type check follows the same order. A disabled type is never due and an unlimited
    /// one is always due. Otherwise the type is due once LimitRefreshTimeMinutes have passed since
    /// its own last update, not since the shared LastRefreshTime.
    /// </summary>
    private bool IsPhotosRefreshLimitPassed()
    {
      if (!this.RefreshPhotos)
        return false;
      if (!this.LimitRefreshTime)
        return true;

      var elapsed = DateTime.Now - this.LastPhotosUpdate;
      return elapsed.TotalMinutes >= this.LimitRefreshTimeMinutes;
    }

    private bool IsLikesRefreshLimitPassed()
    {
      if (!this.RefreshLikes)
        return false;

      if (!this.LimitRefreshTime)
        return true;

      var elapsed = DateTime.Now - this.LastLikesUpdate;
      return elapsed.TotalMinutes >= this.LimitRefreshTimeMinutes;
    }

    private bool IsStatusesRefreshLimitPassed()
    {
      if (!this.RefreshStatuses)
        return false;

      if (!this.LimitRefreshTime)
        return true;

      var elapsed = DateTime.Now - this.LastStatusesUpdate;
      return elapsed.TotalMinutes >= this.LimitRefreshTimeMinutes;
    }

    private bool IsWallFeedRefreshLimitPassed()
    {
      if (!this.RefreshWallFeed)
        return false;

      if (!this.LimitRefreshTime)
        return true;

      var elapsed = DateTime.Now - this.LastWallFeedsUpdate;
      return elapsed.TotalMinutes >= this.LimitRefreshTimeMinutes;
    }

    private bool IsNotesRefreshLimitPassed()
    {
      if (!this.RefreshNotes)
        return false;

      if (!this.LimitRefreshTime)
        return true;

      var elapsed = DateTime.Now - this.LastNotesUpdate;
      return elapsed.TotalMinutes >= this.LimitRefreshTimeMinutes;
    }

    /// <summary>
    /// Replaces Columns with the fetched profile. On failure Columns keeps its old value, the
    /// error is shown unless suppressed, and the name and picture are not updated.
    /// </summary>
    public void UpdateStakeholderData(bool dontreadsmallpicture, bool suppressedError = false)
    {
      var fbClient = MultiPurposeSingleton<FacebookClient>.UniqueInstance;

      try
      {
        // A null ID requests the empty path. A result that is not a JsonObject returns early
        // without touching Columns, the name or the picture.
        var profile = fbClient.Get(this.ID ?? "") as JsonObject;

        if (profile == null) return;

        var cols = new Dictionary<string, dynamic>();
        // Keys and values are paired by position, relying on the dictionary enumerating both in
        // the same order. Arrays become lists of objects built per element, objects become one
        // built object, both tagged with the key, and scalars are stored as they are.
        for (int i = 0; i < profile.Keys.Count; i++)
        {
          var value = profile.Values.ElementAt(i);

          dynamic column;

          var key = profile.Keys.ElementAt(i);
          if (value is JsonArray)
          {
            column = (value as JsonArray).Select(t => Utils.BuildObject(key, t)).ToList();
          }
          else if (value is JsonObject)
          {
            column = Utils.BuildObject(key, value as JsonObject);
          }
          else column = value;

          cols.Add(key, column);
        }
        if (!cols.ContainsKey("link"))
          cols.Add("link", string.Format("http://www.facebook.com/{0}", ID));

        // Assigning through the property marks the holder changed.
        Columns = cols;
      }
      catch (Exception ex)
      {
        if (!suppressedError)
          MessageShow.ShowException(this, ex, true);
        return;
      }

      // Runs only when no name is known yet, so a name given at construction is not overwritten.
      if (string.IsNullOrEmpty(this.Name))
      {
        if (this.Columns.ContainsKey("name"))
          this.InitialName = this.Columns["name"].ToString();
      }

      if (!dontreadsmallpicture)
        this.UpdateUserSmallPicture(false);
    }

    public void UpdateUserSmallPicture(bool asAsyc)
    {
      if (!asAsyc)
      {
        // The URL uses FBID, which is the fetched "id" column rather than ID, so it depends on
        // profile data already being present. Assigning SmallPicture also stamps the update time
        // and marks the holder changed.
        SmallPicture = Utils.DownloadImage(string.Format("http://graph.facebook.com/{0}/picture", FBID), Utils.ImageSize.Small);
      }
      else
      {
        // Returns at once; the picture and its timestamp are assigned on a pool thread when the
        // download finishes, and errors from that task are not observed here.
        Task.Factory.StartNew(() =>
                                    {
                                      SmallPicture = Utils.DownloadImage(string.Format("http://graph.facebook.com/{0}/picture", FBID), Utils.ImageSize.Small);
                                    });
      }

      // Stamped immediately, even while an asynchronous download is still pending.
      this.LastStakeholderSmallPictureUpdate = DateTime.Now;
    }

    public void UpdateColumnsAndName(Dictionary<string, dynamic> newColumn, string name)
    {
      // Replaces the profile data without a network fetch; both setters already mark the holder
      // changed.
      Columns = newColumn;

      InitialName = name;
      IsChanged = true;
    }

    public void AddPost(IPost post)
    {
      // With alwaysMonitorPosts set, each incoming post is marked monitored for this holder's
      // MonitoredDays before it is filed under its PostType.
      if (this.alwaysMonitorPosts)
        post.SetMonitorStatus(true, MonitoredDays);

      this.FBPosts.AddPost(post, post.PostType);
    }

    public void AddPost(IPost post, IEqualityComparer<IPost> postcomparer)
    {
      if (this.alwaysMonitorPosts)
        post.SetMonitorStatus(true, MonitoredDays);

      // The comparer is passed to the container together with the post type.
      this.FBPosts.AddPost(post, post.PostType, postcomparer);
    }

    public void DeletePost(IPost post)
    {
      // The post's monitoring is cleared before it is removed from the container.
      post.MonitoredDays = 0;
      this.FBPosts.DeletePost(post, post.PostType);
    }

    public void AddToCategory(ICategory category)
    {
      // The membership check keeps each category in the list only once and calls AddStakeHolder
      // only on the first add, so both sides of the link stay in step.
      if (!BelongsToCategories.Contains(category))
      {
        BelongsToCategories.Add(category);
        category.AddStakeHolder(this);
      }
    }

    public void RemoveFromCategory(ICategory category)
    {
      // Mirrors AddToCategory: the category is detached only if it is present, so repeated calls
      // are harmless.
      if (BelongsToCategories.Contains(category))
      {
        BelongsToCategories.Remove(category);
        category.RemoveStakeHolder(this);
      }
    }

    public void ClearCategories()
    {
      // Recreates the list if it is null so the loop below can run.
      if (BelongsToCategories == null)
        BelongsToCategories = new List<ICategory>();

      // Repeatedly removes the first entry rather than using foreach, because RemoveFromCategory
      // edits the list being walked. Each removal also detaches the holder from that category.
      while (BelongsToCategories.Count > 0)
        RemoveFromCategory(BelongsToCategories.First());
    }

    public bool CheckIsPage()
    {

      // The kind is inferred from which fetched columns exist: "category" for pages, both name
      // parts for users and "namespace" for apps. More than one can be true, and none is true
      // before data is fetched.
      return Columns.ContainsKey("category");
    }

    public bool CheckIsUser()
    {
      return Columns.ContainsKey("first_name") && Columns.ContainsKey("last_name");
    }

    public bool CheckIsApp()
    {
      return Columns.ContainsKey("namespace");
    }

    public override string ToString()
    {
      return Name;
    }

    public void OnDeserialization(object sender)
    {
      // Rebuilt because the delegate is not serialized; the body is the same as the constructor's
      // version.
      LoadFromDisk = () =>
      {
        string fpath = Path.Combine(Environment.CurrentDirectory, "primary", ID + ".stk");

        try
        {
          Stopwatch sw = new Stopwatch();
          sw.Start();
          this.Posts = Utils.DeSerializeBinaryFile<FBPostsContainer>(fpath, false);
          sw.Start();
          IsLoaded = true;

          if (OnsuccessfullLoad != null)
            OnsuccessfullLoad(this,
              new HolderLoadArgs(this, string.Format("Loaded time: {0} seconds", sw.ElapsedMilliseconds / 1000), null));
          OnsuccessfullLoad = null;
        }
        catch (Exception ex)
        {
          if (OnLoadError != null)
            OnLoadError(this, new HolderLoadArgs(this, string.Format("Error loading. Error: {0}", ex.Message), ex));
          OnLoadError = null;
        }
      };

      // The post container starts empty until LoadFromDisk runs.
      this.FBPosts = new FBPostsContainer();
      // Cleared so a freshly deserialized holder is not treated as modified.
      this.IsChanged = false;
    }

    public void ResetLists()
    {
      this.FBPosts.ResetLists();
    }

  }
  
}
