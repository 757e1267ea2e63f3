/*
 * A template directory that stays Fixed like its sibling types but reports ReadOnly as false, and
 * that starts expanded when newly constructed. Copying and equality take a same-type check and a
 * reference shortcut, then defer to TemplateDirectory.
 */
using System;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Config.Base.Templates
{
  public class TemplateUserDirectory : TemplateDirectory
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
        bool readOnly = false;
        return (readOnly);
      }
      // Assignments are ignored, so the directory always reports itself writable.
      set { }
    }

    #endregion
    #region Constructor

    public TemplateUserDirectory(string path, string displayName) : base(path, displayName)
    {
      // The copy constructor does not set Expanded, so a copy takes whatever the base copy
      // constructor gives it.
      Expanded = true;
    }

    protected TemplateUserDirectory(TemplateUserDirectory copy) : base(copy)
    {

    }

    #endregion
    #region Public methods

    public override ITemplateItem CreateCopy()
    {
      ITemplateItem copy = new TemplateUserDirectory(this);
      return (copy);
    }

    public override bool IsEqualTo(ITemplateItem other)
    {
      try
      {
        var otherTemplateUserDirectory = other as TemplateUserDirectory;
        if (otherTemplateUserDirectory == null) return (false);
        #region object references are equal
        if (ReferenceEquals(this, otherTemplateUserDirectory)) return (true);
        #endregion

        return (base.IsEqualTo(other));
      }
      catch (Exception exc)
      {
        Trace.WriteLine("Exception in TemplateUserDirectory.IsEqualTo: " + exc.Message);
      }
      return (false);
    }
    #endregion
  }
}
