using System;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    /// <summary>
    /// Second part of GenericOption&lt;T&gt;: the state flags and the comparison the option classes
    /// override and the collections, readers and pages call.
    /// </summary>
    public abstract partial class GenericOption<T>
    {
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Set by OptionsCollection for the options that an options dialog of the product shows.
        /// </summary>
        public virtual bool ShouldBeSaved { get; set; }

        /// <summary>
        /// Set by options whose value may be null (lists, dictionaries, trees).
        /// </summary>
        protected bool IsNullable { get; set; }

        /// <summary>
        /// Set by options whose value is not written to serialized option sets.
        /// </summary>
        protected bool NotSerializable { get; set; }

        public bool IsSerializable { get { return !this.NotSerializable; } }

        /// <summary>
        /// A plain option is never hidden at runtime.
        /// </summary>
        public virtual bool HideAtRuntime()
        {
            return false;
        }

        /// <summary>
        /// Same ident, value, default and visibility; subclasses compare their values first and
        /// then call this.
        /// </summary>
        public virtual bool IsEqualTo( IOption other )
        {
            try
            {
                GenericOption<T> that = other as GenericOption<T>;
                if( that == null )
                    return false;
                if( ReferenceEquals( that, this ) )
                    return true;

                return string.Equals( this.Ident, that.Ident, StringComparison.Ordinal )
                    && string.Equals( this.GetValue(), that.GetValue(), StringComparison.Ordinal )
                    && string.Equals( this.GetDefaultValue(), that.GetDefaultValue(), StringComparison.Ordinal )
                    && this.Visible == that.Visible
                    && this.ReadOnly == that.ReadOnly;
            }
            catch( Exception ex )
            {
                Trace.WriteLine( "Exception in GenericOption.IsEqualTo(IOption): " + ex.Message );
            }
            return false;
        }

        public virtual string GetDescription()
        {
            return this.Ident + " (" + this.ToString() + ")";
        }

        /// <summary>
        /// "true" when the value differs from the default, else "false".
        /// </summary>
        public virtual string GetChangedFlagAsInvariantString()
        {
            return this.IsDefault() ? "false" : "true";
        }
    }
}
