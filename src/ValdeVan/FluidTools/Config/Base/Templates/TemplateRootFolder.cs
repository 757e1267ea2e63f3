/*
 * A top-level template folder that stores a filter text and an optional search directory on top of
 * what TemplateFolder keeps. It always reports Fixed and ReadOnly as true and Hidden as false, and
 * it ignores assignments to them. Only FilterText and SearchDirectory can differ between
 * instances. Copies carry both strings, and equality requires both to match before the base
 * comparison runs.
 */
using System;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Config.Base.Templates
{
  public class TemplateRootFolder : TemplateFolder
  {
    #region Properties

    public string FilterText { get; set; }

    public string SearchDirectory { get; set; }

    public override bool Fixed
    {
      get
      {
        bool fixed_ = true;
        return (fixed_);
      }
    }

    public override bool Hidden
    {
      get
      {
        bool hidden = false;
        return (hidden);
      }
      set { }
    }

    public override bool ReadOnly
    {
      get
      {
        bool readOnly = true;
        return (readOnly);
      }
      set { }
    }

    #endregion
    #region Constructor

    /// <summary>
    /// This constructor leaves SearchDirectory null; two folders with null search directories still
    /// compare equal in IsEqualTo.
    /// </summary>
    public TemplateRootFolder(string displayName, string filterText) : base(displayName)
    {
      FilterText = filterText;
    }

    public TemplateRootFolder(string displayName, string filterText, string searchDirectory) : this(displayName, filterText)
    {
      SearchDirectory = searchDirectory;
    }

    protected TemplateRootFolder(TemplateRootFolder copy) : base(copy)
    {
      FilterText = copy.FilterText;
      SearchDirectory = copy.SearchDirectory;
    }

    #endregion
    #region Public methods

    public override ITemplateItem CreateCopy()
    {
      ITemplateItem copy = new TemplateRootFolder(this);
      return (copy);
    }

    public override bool IsEqualTo(ITemplateItem other)
    {
      try
      {
        var otherTemplateRootFolders = other as TemplateRootFolder;
        if (otherTemplateRootFolders == null) return (false);
        #region object references are equal
        if (ReferenceEquals(this, otherTemplateRootFolders)) return (true);
        #endregion
        // FilterText is compared ignoring case, but SearchDirectory is compared case-sensitively,
        // so "C:\T" and "c:\t" count as different.
        if (!string.Equals(FilterText, otherTemplateRootFolders.FilterText, StringComparison.OrdinalIgnoreCase)) return (false);
        if (!string.Equals(SearchDirectory, otherTemplateRootFolders.SearchDirectory, StringComparison.Ordinal)) return (false);

        return (base.IsEqualTo(other));
      }
      catch (Exception exc)
      {
        Trace.WriteLine("Exception in TemplateRootFolder.IsEqualTo: " + exc.Message);
      }
      return (false);
    }
    #endregion
  }
}
