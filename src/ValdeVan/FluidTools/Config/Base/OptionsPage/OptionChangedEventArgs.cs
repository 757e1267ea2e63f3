/*
 * Passes the details of a changed option to event handlers: its ident, the option itself, the
 * collection it belongs to and the options dialog control.
 */
using System;
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.OptionsPage
{
  /// <summary/>
  public class OptionChangedEventArgs : EventArgs
  {
    /// <summary/>
    public String Ident { get; protected set; }
    /// <summary/>
    public IOption Option { get; protected set; }
    /// <summary/>
    public OptionsCollection Options { get; protected set; }
    /// <summary/>
    public System.Windows.Forms.Control OptionsDialogControl { get; protected set; }

    #region Constructors...
    /// <summary/>
    public OptionChangedEventArgs(String ident, IOption option, OptionsCollection options, System.Windows.Forms.Control optionsDialogControl)
    {
      // Values are stored as given; the setters are protected, so only this class or a subclass
      // can change them afterwards.
      Ident = ident;
      Option = option;
      Options = options;
      OptionsDialogControl = optionsDialogControl;
    }
    #endregion

    #region Methods...
    /// <summary/>
    public override string ToString()
    {
      return String.Format(@"Option {0}", Ident);
    }
    #endregion
  }
}
