using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using FBReader.Util;

namespace FBReader.Core.Insights {
  /// <summary>
  /// PagesContainer contains the page insights data
  /// </summary>
  [Serializable]
  public class PagesContainer : IDeserializationCallback {
    #region Properties

    /// <summary>
    /// The getter creates an empty list on demand. Pages is therefore never returned as null, even
    /// after a setter or deserialization leaves the field null.
    /// </summary>
    private List<PageInsights> pages;
    public List<PageInsights> Pages {
      get { return pages ?? (pages = new List<PageInsights>(0)); }
      set { pages = value; }
    }

    #endregion

    #region Constructors & Destructor

    /// <summary>
    /// Constructor for the PageContainer
    /// </summary>
    public PagesContainer() {
      pages = new List<PageInsights>(0);
    }

    #endregion

    #region Methods

    /// <summary>
    /// AddPage adds a pageinsights objects to the container
    /// </summary>
    /// <param name="page">PageInsights</param>
    public void AddPage(PageInsights page) {
      // Duplicates are matched by PageID and PageName together. The same ID under a new name is
      // added as a second entry.
      var comparer = new PageComparer();
      if(!Pages.Contains(page, comparer)) Pages.Add(page);
    }

    /// <summary>
    /// SerializeToBinaryFile serializes the current pages container to a
    /// binary file
    /// </summary>
    /// <param name="pagesFileName">the name of the file for the page data</param>
    public void SerializeToBinaryFile(string pagesFileName) {
      // The success flag is discarded, so a failed write is not reported to the caller here.
      bool hasErrors;
      Utils.SerializeToBinaryFile(this, pagesFileName, out hasErrors, false);
    }

    /// <summary>
    /// DeSerializeBinaryFile deserializes a binary file to create a pagecontainer
    /// </summary>
    /// <param name="pagesFileName">full path with filename for the pagecontainer</param>
    public static PagesContainer DeSerializeBinaryFile(string pagesFileName) {
      return Utils.DeSerializeBinaryFile<PagesContainer>(pagesFileName, false);
    }

    #endregion

    #region IDesirializationCallback

    /// <summary>
    /// Nothing runs after deserialization. Pages already covers a null field lazily.
    /// </summary>
    public void OnDeserialization(object sender) {

    }

    #endregion
  }
}
