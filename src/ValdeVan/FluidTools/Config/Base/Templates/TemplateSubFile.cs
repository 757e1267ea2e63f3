/*
 * A template file entry, as TemplateProject builds for embedded and referenced files. It is never
 * hidden, and its Fixed flag defaults to true but can be set. The copy constructor accepts any
 * TemplateFile and copies its Fixed value.
 */
using System;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Config.Base.Templates
{
  public class TemplateSubFile : TemplateFile
  {
    #region Properties

    public override bool Hidden
    {
      get
      {
        bool hidden = false;
        return (hidden);
      }
      set { }
    }

    /// <summary>
    /// The initializer runs before any constructor body, so the copy constructor's assignment
    /// overrides this default.
    /// </summary>
    public override bool Fixed { get; set; } = true;

    #endregion
    #region Constructor

    public TemplateSubFile(string fileName) : base(fileName)
    {

    }

    protected TemplateSubFile(TemplateFile copy) : base(copy)
    {
      Fixed = copy.Fixed;
    }

    #endregion
    #region Public methods

    public override ITemplateItem CreateCopy()
    {
      ITemplateItem copy = new TemplateSubFile(this);
      return (copy);
    }

    public override bool IsEqualTo(ITemplateItem other)
    {
      try
      {
        var otherTemplateSubFile = other as TemplateSubFile;
        // Only another TemplateSubFile can compare equal, even though the copy constructor accepts
        // any TemplateFile.
        if (otherTemplateSubFile == null) return (false);
        #region object references are equal
        if (ReferenceEquals(this, otherTemplateSubFile)) return (true);
        #endregion

        return (base.IsEqualTo(other));
      }
      catch (Exception exc)
      {
        Trace.WriteLine("Exception in TemplateSubFile.IsEqualTo: " + exc.Message);
      }
      return (false);
    }
    #endregion
  }
}
