/*
 * Holds a folder path option whose stored values are normalized. The Value and DefaultValue
 * setters expand a leading %MyDocuments% to the user's documents folder and turn the result into
 * an absolute path. GetValue and GetDefaultValue with the detail "Variable" reverse that
 * expansion. Setting from text stores the normalized path and reports whether that directory
 * exists. Equality adds an ordinal Description comparison to the base comparison.
 */
using System;
using System.Diagnostics;
using System.IO;
using ValdeVan.FluidTools.Config.Base.IO;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public class PathOption : GenericOption<string>
	{
        public static readonly string TypeName = "path";
        public string Description { get; set; }
        /// <summary>
        /// Only the setter is overridden. The getter is the base one, so reads return the
        /// normalized text the base property stored.
        /// </summary>
        public override string Value
        {
            set { base.Value = this.ReplaceFolderVariables( value ); }
        }
        public override string DefaultValue
        {
            set { base.DefaultValue = this.ReplaceFolderVariables( value ); }
        }

        /// <summary>
        /// The base constructor assigns through the overridden setters, so the initial path and the
        /// default are normalized too.
        /// </summary>
        public PathOption( string ident, string value )
            : base( ident, value, value )
        {
        }
        public PathOption( string ident )
            : this( ident, string.Empty )
		{
        }
        protected PathOption( PathOption copy )
            : base( copy )
        {
            this.Description = copy.Description;
        }

        public override IOption CreateCopy()
        {
            IOption copy = new PathOption( this );
            return copy;
        }

        /// <summary>
        /// Strings are immutable, so sharing the same instance serves as the copy.
        /// </summary>
        protected override string CreateCopyOf( string value )
        {
            string newValue = value;
            return newValue;
        }

        public override bool IsEqualTo( IOption other )
        {
            PathOption option = other as PathOption;
            if( option == null )
                return false;

            if( ReferenceEquals( option, this ) )
                return true;

            // Description takes part in equality, compared ordinally, before the base comparison
            // runs.
            if( !string.Equals( this.Description, option.Description, StringComparison.Ordinal ) )
                return false;

            return base.IsEqualTo( other );
        }

        public override void Accept( IOptionVisitor visitor )
        {
            var typedVisitor = visitor as IPathOptionVisitor;
            if( typedVisitor != null )
                typedVisitor.Visit( this );
            else
                base.Accept( visitor );
        }

        public override bool SetNewValue( string newText )
        {
            try
            {
                // The path is stored even when the directory does not exist. The return value only
                // reports existence, so false here does not mean Value was kept.
                this.Value = newText;
                if( Directory.Exists( this.Value ) )
                    return true;
            }
            catch( Exception ex )
            {
                Trace.WriteLine( "Exception in " + "PathOption.SetNewValue: " + ex.Message );
            }
            return false;
        }

        public override string GetValue( string detail )
        {
            // Only the exact detail "Variable", in any letter case, maps back to the %MyDocuments%
            // form. Other details go to the base, which returns the plain value only for an empty
            // detail.
            if( string.Equals( detail, "Variable", StringComparison.OrdinalIgnoreCase ) )
                return this.RestoreFolderVariables( this.Value );

            return base.GetValue( detail );
        }

        public override string GetDefaultValue( string detail )
        {
            if( string.Equals( detail, "Variable", StringComparison.OrdinalIgnoreCase ) )
                return this.RestoreFolderVariables( this.DefaultValue );

            return base.GetDefaultValue( detail );
        }

        /// <summary>
        /// Assigns directly, so the default is restored without the directory check in SetNewValue.
        /// </summary>
        public override void Reset()
        {
            this.Value = this.DefaultValue;
        }

        public override string GetTypeName()
        {
            string text = TypeName;
            return text;
        }

        private string ReplaceFolderVariables( string value )
        {
            try
            {
                string val = value;

                if( !string.IsNullOrEmpty( val ) )
                {
                    // The variable is expanded only when the text starts with it; for example,
                    // "%MyDocuments%\Logs" becomes the documents folder followed by "\Logs".
                    if( val.StartsWith( "%MyDocuments%" ) )
                    {
                        val = val.Replace( "%MyDocuments%", Environment.GetFolderPath( Environment.SpecialFolder.Personal ) );
                    }

                    // GetFullPath resolves relative paths against the process's current directory,
                    // so "data" becomes an absolute path under it.
                    val = Path.GetFullPath( val );
                }

                return val;
            }
            catch( Exception ex )
            {
                // When normalization throws, for instance on an invalid path, the input is
                // returned and stored as given.
                Trace.WriteLine( "Exception in " + "PathOption.ReplaceFolderVariables: " + ex.Message );
            }
            return value;
        }

        private string RestoreFolderVariables( string value )
        {
            try
            {
                string val = value;

                if( !string.IsNullOrEmpty( value ) )
                {
                    string folder = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
                    // Paths outside the documents folder are returned unchanged.
                    if( value.StartsWith( folder ) )
                    {
                        val = value.Replace( folder, "%MyDocuments%" );
                    }
                }

                return val;
            }
            catch( Exception ex )
            {
                Trace.WriteLine( "Exception in " + "PathOption.RestoreFolderVariables: " + ex.Message );
            }
            return value;
        }
    }
}
