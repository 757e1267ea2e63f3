/*
 * A template directory node, which TemplateProject creates for each non-empty circuits section
 * after the first. Fixed and ReadOnly are always true and Hidden is always false, and the empty
 * setters mean none of these can change. Copying and equality take a same-type check and a
 * reference shortcut, then defer to TemplateDirectory.
 */
using System;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Config.Base.Templates
{
  public class TemplateSubDirectory : TemplateDirectory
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
      set { }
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

    #endregion
    #region Constructor

    public TemplateSubDirectory(string path, string displayName) : base(path, displayName)
    {

    }

    protected TemplateSubDirectory(TemplateSubDirectory copy) : base(copy)
    {

    }

    #endregion
    #region Public methods

    public override ITemplateItem CreateCopy()
    {
      ITemplateItem copy = new TemplateSubDirectory(this);
      return (copy);
    }

    public override bool IsEqualTo(ITemplateItem other)
    {
      try
      {
        var otherTemplateSubDirectory = other as TemplateSubDirectory;
        // Any other type, including another TemplateDirectory subclass with the same path,
        // compares unequal.
        if (otherTemplateSubDirectory == null) return (false);
        #region object references are equal
        if (ReferenceEquals(this, otherTemplateSubDirectory)) return (true);
        #endregion

        return (base.IsEqualTo(other));
      }
      catch (Exception exc)
      {
        Trace.WriteLine("Exception in TemplateSubDirectory.IsEqualTo: " + exc.Message);
      }
      return (false);
    }
    #endregion
  }
}
