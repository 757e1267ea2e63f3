/*
 * A template directory that always reports Fixed and ReadOnly as true and takes its path, display
 * name and comparison from TemplateDirectory. CreateCopy goes through the protected copy
 * constructor, and IsEqualTo accepts only another TemplateInstDirectory before deferring to the
 * base comparison.
 */
using System;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Config.Base.Templates
{
  public class TemplateInstDirectory : TemplateDirectory
  {
    #region Properties

    public override bool Fixed
    {
      get
      {
        bool fixed_ = true;
        return (fixed_);
      }
    }

    public override bool ReadOnly
    {
      get
      {
        bool readOnly = true;
        return (readOnly);
      }
      // The setter is empty, so assigning ReadOnly has no effect and the getter keeps returning
      // true.
      set { }
    }

    #endregion
    #region Constructor

    public TemplateInstDirectory(string path, string displayName) : base(path, displayName)
    {

    }

    protected TemplateInstDirectory(TemplateInstDirectory copy) : base(copy)
    {

    }

    #endregion
    #region Public methods

    public override ITemplateItem CreateCopy()
    {
      ITemplateItem copy = new TemplateInstDirectory(this);
      return (copy);
    }

    public override bool IsEqualTo(ITemplateItem other)
    {
      try
      {
        var otherTemplateInstDirectory = other as TemplateInstDirectory;
        if (otherTemplateInstDirectory == null) return (false);
        #region object references are equal
        if (ReferenceEquals(this, otherTemplateInstDirectory)) return (true);
        #endregion

        return (base.IsEqualTo(other));
      }
      catch (Exception exc)
      {
        // Any exception during the comparison is traced, and the method then falls through to
        // return false.
        Trace.WriteLine("Exception in TemplateInstDirectory.IsEqualTo: " + exc.Message);
      }
      return (false);
    }
    #endregion
  }
}
