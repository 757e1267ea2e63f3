using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Config.Base.IO;
using ValdeVan.FluidTools.Config.Base.OptionsPage;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace ValdeVan.FluidTools.Config.Base.Options
{
  /// <summary>
  /// Common base class for collections of options
  /// </summary>
  public class OptionsCollection : IEnumerable<IOption>
  {
    #region procedural interface

    public OptionsCollection()
    {
    }

    /// <summary>
    /// A null ident or a null option is rejected by Add; a later option with the same ident
    /// replaces an earlier one.
    /// </summary>
    public OptionsCollection( IEnumerable<IOption> options )
    {
      try
      {
        if (options != null)
        {
          foreach (IOption option in options)
          {
            Add( option );
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in OptionCollection.ctor(IEnumerable<Option>): " + ex.Message );
      }
    }
    #endregion

    protected OptionsCollection( OptionsCollection copy )
    {
      if (copy._options != null)
      {
        foreach (KeyValuePair<string, IOption> option in copy._options)
        {
          // Each option is copied deeply, so changes to the copy never reach the source
          // collection.
          _options.Add( option.Key, option.Value.CreateCopy() );
        }
      }
    } //: end copy ctor

    /// <summary>
    /// Gets a copy of this options collection.
    /// </summary>
    /// <returns>A copy of the options collection.</returns>
    public virtual OptionsCollection CreateCopy()
    {
      OptionsCollection copy = new OptionsCollection( this );
      return copy;
    }

    public virtual bool IsEqualTo( OptionsCollection other )
    {
      //If we find a difference, we return.

      try
      {
        if (other == null)
        {
          return false;
        }

        if (other == this)
        {
          return true;
        }

        // Equal counts are checked first, so the loop only has to look up the other collection's
        // idents in this one.
        if (Count != other.Count)
        {
          return false;
        }

        foreach (IOption option in other)
        {
          // A missing ident resolves to the Empty option or a parent option, not null, so the
          // comparison still runs and decides the result.
          if (!( option.IsEqualTo( this[option.Ident] ) ))
          {
            return false;
          }
        }

        return true;
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in OptionsCollection.IsEqualTo(Option): " + ex.Message );
      }

      return false;
    }

    /// <summary>
    /// Loads the option identifieres and their type definitions from a definition file 
    /// using the specified unitConverterCollection.
    /// </summary>
    /// <param name="fileName">The file name of the definition xml.</param>
    /// <param name="unitConverterCollection">Collection of unit converters to be used.</param>
    /// <returns>True, if reading succeeds, false otherwise.</returns>
    public bool LoadDefinition( string fileName, UnitConverterCollection unitConverterCollection )
    {
      try
      {
        using (FileStream stream = new FileStream( fileName, FileMode.Open, FileAccess.Read ))
        {
          return LoadDefinition( stream, unitConverterCollection );
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in OptionCollection.LoadDefinition(fileName, unitConverterCollection): " + ex.Message );
      }

      return false;
    }

    public bool LoadDefinition( Stream stream, UnitConverterCollection unitConverterCollection )
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        // Uses an extension overload of Load that reports failure through its return value instead
        // of throwing.
        if (!doc.Load( stream, out _ ))
        {
          return false;
        }

        return LoadDefinition( doc, unitConverterCollection );
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in OptionCollection.LoadDefinition(stream, unitConverterCollection): " + ex.Message );
      }

      return false;
    }

    /// <summary>
    /// Loads the product formation flags that indicate whether an option should be saved, or not, and the product specific
    /// options default values from a product formation.
    /// </summary>
    /// <param name="fileName">The file name of the product formation xml.</param>
    /// <returns>True, if reading succeeds, false otherwise.</returns>
    public bool LoadProductformation( string fileName )
    {
      try
      {
        using (FileStream stream = new FileStream( fileName, FileMode.Open, FileAccess.Read ))
        {
          return LoadProductformation( stream );
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in OptionCollection.LoadProductformation(fileName): " + ex.Message );
      }

      return false;
    }

    /// <summary>
    /// Loads the product formation flags that indicate whether an option should be saved, or not, and the product specific
    /// options default values from a product formation.
    /// </summary>
    /// <param name="stream">The stream of the product formation xml.</param>
    /// <returns>True, if reading succeeds, false otherwise.</returns>
    public bool LoadProductformation( Stream stream )
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        if (!doc.Load( stream, out _ ))
        {
          return false;
        }

        // Saveable flags are loaded before the default values; a failure in either step returns
        // false, and changes already made are kept.
        if (!LoadSaveableInformation( doc ))
        {
          return false;
        }

        if (!LoadProductSpecificDefaultValues( doc ))
        {
          return false;
        }

        return true;
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in OptionCollection.LoadProductformation(stream): " + ex.Message );
      }

      return false;
    }

    /// <summary>
    /// Read values from a settings-source determined by the settings-reader.
    /// </summary>
    /// <param name="settingsReader">The settings-reader.</param>
    /// <returns>True, if reading succeeds, false otherwise.</returns>
    public bool LoadValues( IOptionsReader settingsReader )
    {
      if (settingsReader == null)
      {
        return false;
      }

      try
      {
        return settingsReader.LoadValuesInto( this );
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in OptionCollection.LoadValues: " + ex.Message );
      }

      return false;
    }

    /// <summary>
    /// Writes the values to a destination determined by the output writer.
    /// </summary>
    /// <param name="settingsWriter">The settings-writer defining the output destination.</param>
    /// <param name="saveOnlyOptionsWithoutDefaultValue">If true, options that are currently default
    /// will not be saved, so they must be initialized with the applicable default value on the next load.
    /// Otherwise if false, all options, default or not, will be saved.</param>
    /// <returns>True, if saving succeeds, false otherwise.</returns>
    public bool SaveValues( IOptionsWriter settingsWriter, bool saveOnlyOptionsWithoutDefaultValue )
    {
      if (settingsWriter == null)
      {
        return false;
      }

      try
      {
        // any option updated should be saved...
        settingsWriter.SaveDefaultValues = !saveOnlyOptionsWithoutDefaultValue;

        // ..but only if either the _saveOnlyChangedValues flag is false or the option is changed
        IEnumerable<IOption> optionsToSave = this
            .Select( option => option );

        if (saveOnlyOptionsWithoutDefaultValue)
        {
          // Lazily evaluated, so IsDefaultValue runs while the writer enumerates the options.
          optionsToSave = optionsToSave.Where( option => !option.IsDefault() );
        }

        return settingsWriter.SaveValuesFrom( optionsToSave );
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in OptionsCollection.SaveValues: " + ex.Message );
      }

      return false;
    }

    /// <summary>
    /// Write all values to a destination determined by the output writer.
    /// </summary>
    /// <param name="settingsWriter">The settings-writer defining the output destination.</param>
    /// <returns>True, if saving succeeds, false otherwise.</returns>
    public bool SaveValues( IOptionsWriter settingsWriter )
    {
      bool success = SaveValues( settingsWriter, false );
      return success;
    }

    /// <summary>
    /// Method for changing all options of the invoking options collection to the value of the
    /// option added with the supplied ident.
    /// </summary>
    /// <param name="newOptions">OptionsCollection of options with all changed option identifieres and new values.</param>
    public void ApplyNewValues( OptionsCollection collectionWithNewValues )
    {
      try
      {
        if (_options == null || _options.Count == 0)
        {
          return;
        }

        if (collectionWithNewValues == null || collectionWithNewValues.Count == 0)
        {
          return;
        }

        foreach (IOption newValuedOption in collectionWithNewValues)
        {
          // An unknown ident resolves to a parent option or the Empty option, so the value may
          // land on a parent option.
          IOption option = this[newValuedOption.Ident];
          // Values travel as strings, so each option parses them again and applies its own
          // rounding and conversion.
          option.SetNewValue( newValuedOption.GetValue() );
          option.Visible = newValuedOption.Visible;
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in OptionsCollection.ApplyNewValues: " + ex.Message );
      }
    }

    /// <summary>
    /// Method for resetting all options to local defaults.
    /// </summary>
    public void Reset()
    {
      try
      {
        if (_options == null || _options.Count == 0)
        {
          return;
        }

        foreach (KeyValuePair<string, IOption> pair in _options)
        {
          pair.Value.Reset();
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in OptionsCollection.Reset: " + ex.Message );
      }
    }

    public void ExtractOptionsFromOptionPages( OptionsPageCollection pages )
    {
      if (pages == null)
      {
        return;
      }

      try
      {
        // loop over all pages, at least the root element
        foreach (var page in pages)
        {
          if (page.Data == null)
          {
            // if no data object is set for a page, there is nothing to do for us
            continue;
          }

          // the data object may have properties of type IOption which are not yet existent in the OptionsCollection.
          // properties of type OptionsCollection are skipped as they are a specialized OptionsCollection containing
          // references to IOptions that already exist in the OptionsCollection
          Type dataType = page.Data.GetType();
          foreach (PropertyInfo property in dataType.GetProperties())
          {
            // Only properties declared exactly as OptionsCollection are skipped; a derived
            // collection type is not.
            if (property.PropertyType == typeof( OptionsCollection ))
            {
              continue;
            }

            // A property whose getter throws ends the whole scan through the catch below.
            IOption option = property.GetValue( page.Data ) as IOption;
            if (option == null)
            {
              continue;
            }

            if (string.IsNullOrEmpty( option.Ident ))
            {
              continue;
            }

            // only update those options that have not yet been in the initial options list
            if (!_options.ContainsKey(option.Ident))
            {
              // add without checking as no other option have the add, because we
              // just checked for existence before
              this.Add(option);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in OptionsCollection.ExtractOptionsFromOptionPages: " + ex.Message);
        return;
      }
    }

    /// <summary>
    /// Gets the number of options stored in the collection.
    /// </summary>
    public int Count
    {
      get
      {
        // Unlike VisibleCount, there is no null check here; _options is set when the field is
        // created.
        int count = _options.Count;
        return count;
      }
    }

    /// <summary>
    /// Gets the number of visible options stored in the collection.
    /// </summary>
    public int VisibleCount
    {
      get
      {
        int count = 0;
        if (_options != null)
        {
          foreach (var option in _options.Values)
          {
            if (option != null && option.Visible)
            {
              count++;
            }
          }
        }

        return count;
      }
    }

    /// <summary>
    /// Brings access to the option added with the given ident.
    /// </summary>
    /// <param name="ident">The identifier the option is known with.</param>
    public IOption this[string ident]
    {
      get
      {
        if (string.IsNullOrEmpty( ident ))
        {
          // Returns an Empty option instead of null, so callers can set properties without
          // checking.
          return GenericOption<object>.Empty;
        }

        try
        {
          IOption option;
          if (_options.TryGetValue( ident, out option ))
          {
            return option;
          }

          // if not found add the option and search again in the last parent found
          // for e.g. "Packaging.Layout.Tape.Size.StdLength", add the option in "Packaging.Layout.Tape.Size",
          // because StdLength may have not been added in this options depth (multiple sizes)
          if (ident.Contains( "." ))
          {
            // Parent lookup is recursive, e.g. "A.B.C" tries "A.B", then "A", and then gives the
            // Empty option.
            return this[ident.Substring( 0, ident.LastIndexOf( '.' ) )];
          }
        }
        catch (Exception ex)
        {
          Trace.WriteLine( "Exception in OptionCollection[ident]: " + ex.Message );
        }

        return GenericOption<object>.Empty;
      }
    }

    /// <summary>
    /// Adds an option to the collection.
    /// </summary>
    /// <param name="option">The option to be added.</param>
    /// <returns>True, if adding succeeds, false otherwise.</returns>
    public bool Add( IOption option )
    {
      if (option == null)
      {
        return false;
      }

      try
      {
        if (string.IsNullOrEmpty( option.Ident ))
        {
          return false;
        }

        // The indexer overwrites, so a duplicate ident replaces the earlier option.
        _options[option.Ident] = option;

        return true;
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in OptionCollection.Add: " + ex.Message );
      }

      return false;
    }

    public IEnumerator<IOption> GetEnumerator()
    {
      // Returns an empty sequence rather than failing when the collection has no options.
      if ((_options == null) || (_options.Count == 0))
      {
        yield break;
      }

      foreach (var option in _options.Values)
      {
        IOption entry = option;
        yield return entry;
      }
    }

    System.Collections.IEnumerator IEnumerable.GetEnumerator()
    {
      IEnumerator enumerator = GetEnumerator();
      return enumerator;
    }

    private bool LoadDefinition( XmlDocument doc, UnitConverterCollection unitConverterCollection )
    {
      if (doc == null)
      {
        return false;
      }

      try
      {
        // The XPath selects "option" children of any section whose type is "option-definition".
        string expression = "//" + XmlTags.Section + "[@" + XmlTags.Type + "='" + XmlTags.TypeOptionDefinition + "']/" +
            XmlTags.Option;
        XmlNodeList nodes = doc.SelectNodes( expression );
        foreach (XmlNode node in nodes)
        {
          // Add drops a null or ident-less option that the factory returns, without failing the
          // load.
          IOption option = OptionFactory.CreateFromXmlDefinition( node, unitConverterCollection );
          Add( option );
        }

        return true;
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in OptionCollection.LoadDefinition(XmlDocument): " + ex.Message );
      }

      return false;
    }

    private bool LoadSaveableInformation( XmlDocument doc )
    {
      if (doc == null)
      {
        return false;
      }

      try
      {
        // read the individual flags first, may be overruled by the folder definitions
        string individualsExpression = "//" + XmlTags.Section +
            "[@" + XmlTags.Type + "='" + XmlTags.TypeOptionDialog + "']" +
            "//*[@" + XmlTags.Option + "]";
        XmlNodeList individualNodes = doc.SelectNodes( individualsExpression );
        foreach (XmlNode node in individualNodes)
        {
          string optionIdent = node.GetAttributeAsString( XmlTags.Option, string.Empty );
          IOption option = this[optionIdent];
          // An unknown ident resolves to the Empty or a parent option, which then gets the flag.
          option.ShouldBeSaved = true;
        }

        // read the folder flags, may overrule the individual flags
        string foldersExpression = "//" + XmlTags.Section + "[@" + XmlTags.Type + "='" + XmlTags.TypeOptionDialog + "']" +
            "//" + XmlTags.Option + "[@" + XmlTags.Ident + "]";
        XmlNodeList folderNodes = doc.SelectNodes( foldersExpression );
        foreach (XmlNode node in folderNodes)
        {
          string idndetToSave = node.GetAttributeAsString( XmlTags.Ident, string.Empty );
          IOption option = this[idndetToSave];
          option.ShouldBeSaved = true;
        }

        return true;
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in OptionCollection.LoadSaveableInformation(XmlDocument): " + ex.Message );
      }

      return false;
    }

    private bool LoadProductSpecificDefaultValues( XmlDocument doc )
    {
      // get the product specific options values
      try
      {
        string expression = "//" + XmlTags.Section + "[@" + XmlTags.Type + "='" + XmlTags.TypeOptionValues + "']/" +
            XmlTags.Option;
        XmlNodeList nodes = doc.SelectNodes( expression );
        foreach (XmlNode node in nodes)
        {
          string ident = node.GetAttributeAsString( XmlTags.Ident, string.Empty );
          IOption option = this[ident];
          // ReadXml sets the value read from the node on the option resolved from its ident, which
          // can be a parent option.
          option.LoadValue( node );
        }

        return true;
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in OptionsCollection.LoadProductSpecificDefaultValues: " + ex.Message );
      }

      return false;
    }
    #region XmlTags

    private static class XmlTags
    {
      public static string Section = "section";

      public static string Type = "type";
      public static string TypeOptionDefinition = "option-definition";
      public static string TypeOptionDialog = "option-dialog";
      public static string TypeOptionValues = "option-values";

      /// <summary>
      /// Not used by any expression in this class.
      /// </summary>
      public static string Version = "version";
      public static string Option = "option";
      public static string Ident = "ident";
    }
    #endregion

    private Dictionary<string, IOption> _options = new Dictionary<string, IOption>();
  } //: end class OptionsCollection
}
