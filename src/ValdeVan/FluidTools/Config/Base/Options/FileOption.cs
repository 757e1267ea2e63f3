/*
 * Holds a file path as an option together with a title and a filter for a file dialog. Both are
 * carried into copies and take part in equality.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public class FileOption : GenericOption<string>
    {
        public static readonly string Identifier = "file";

        public string DialogTitle { get; set; }

        public string Filter { get; set; }

        public FileOption( string ident, string value )
            : base( ident, value, value )
        {
        }

        public FileOption( string ident )
            : this( ident, string.Empty )
        {
        }

        protected FileOption( FileOption copy )
            : base( copy )
        {
            this.DialogTitle = copy.DialogTitle;
            this.Filter = copy.Filter;
        }

        public override IOption CreateCopy()
        {
            IOption copy = new FileOption( this );
            return copy;
        }

        protected override string CreateCopyOf( string value )
        {
            // Strings are immutable, so sharing the reference is enough for a copy.
            string copy = value;
            return copy;
        }

        public override bool IsEqualTo( IOption other )
        {
            // DialogTitle and Filter are compared ordinally before the base value comparison, so
            // two options with the same path but different filters are unequal.
            if ( !( other is FileOption that ) )
                return false;
            else if ( ReferenceEquals( that, this ) )
                return true;
            else if ( !string.Equals( DialogTitle, that.DialogTitle, StringComparison.Ordinal ) )
                return false;
            else if ( !string.Equals( Filter, that.Filter, StringComparison.Ordinal ) )
                return false;
            else
                return base.IsEqualTo( other );
        }

        public override bool SetNewValue( string newValue )
        {
            try
            {
                // The path is stored before the existence check, so Value changes even when false
                // is returned for a missing file. File.Exists returns false for null, empty or
                // malformed paths instead of throwing.
                this.Value = newValue;
                if ( File.Exists( this.Value ) )
                    return true;
            }
            catch ( Exception exc )
            {
                Trace.WriteLine( "Exception in FileOption.SetNewValue: " + exc.Message );
            }
            return false;
        }

        public override string GetTypeName()
        {
            return Identifier;
        }
    }
}
