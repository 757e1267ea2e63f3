/*
 * Holds a read-only option whose value is a list of ComponentLibraryState objects, built on
 * GenericOption. The constructor registers ComponentLibraryStateTypeConverter for the list type,
 * so the base class's string conversions go through that converter. Copies duplicate each element
 * through its own CreateCopy. Equality walks both lists element by element before deferring to the
 * base comparison. An empty text clears the list instead of being rejected.
 */
using ValdeVan.Common;
using ValdeVan.FluidTools.Config.Base.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public class ComponentLibraryStateListOption : GenericOption<List<ComponentLibraryState>>
    {
        public static readonly string TypeName = "component-library-state-list";
        public ComponentLibraryStateListOption( string ident )
            : base( ident, new List<ComponentLibraryState>(), new List<ComponentLibraryState>() )
        {
            ReadOnly = true;
            // TypeDescriptor.AddAttributes acts on the type itself, process-wide. Every later
            // TypeDescriptor.GetConverter for List<ComponentLibraryState>, including the one in
            // GenericOption's conversions, then resolves to ComponentLibraryStateTypeConverter.
            TypeDescriptor.AddAttributes( typeof(List<ComponentLibraryState> ), new TypeConverterAttribute( typeof( ComponentLibraryStateTypeConverter ) ) );
        }
        protected ComponentLibraryStateListOption( ComponentLibraryStateListOption copy )
            : base( copy )
		{
        }

        public override IOption CreateCopy()
        {
            IOption copy = new ComponentLibraryStateListOption( this );
            return copy;
        }

        /// <summary>
        /// Produces a deep copy: a new list filled with each element's CreateCopy result, so the
        /// copy and the source share no state objects. A null list stays null.
        /// </summary>
        protected override List<ComponentLibraryState> CreateCopyOf( List<ComponentLibraryState> value )
        {
            if( value == null )
                return null;

            List<ComponentLibraryState> newList = new List<ComponentLibraryState>();
            foreach( ComponentLibraryState state in value )
            {
                newList.Add( state.CreateCopy() );
            }
            return newList;
        }

        public override bool IsEqualTo( IOption other )
        {
            try
            {
                ComponentLibraryStateListOption option = other as ComponentLibraryStateListOption;
                if( option == null )
                    return false;

                if( ReferenceEquals( option, this ) )
                    return true;

                if( this.Value == null && option.Value != null )
                    return false;
                if( this.Value != null && option.Value == null )
                    return false;
                // Reached only when both lists are null or both are non-null, so option.Value is
                // non-null here whenever this.Value is.
                if( this.Value != null && this.Value.Count != option.Value.Count )
                    return false;

                if( this.Value != null && option.Value != null )
                {
                    for( int i = 0; i < option.Value.Count; ++i )
                    {
                        // Two null entries at the same index count as equal. A non-null entry
                        // delegates to its own IsEqualTo with the other entry.
                        if( this.Value[ i ] == null && option.Value[ i ] != null )
                            return false;
                        if( this.Value[ i ] != null && !this.Value[ i ].IsEqualTo( option.Value[ i ] ) )
                            return false;
                    }
                }

                return base.IsEqualTo( option );
            }
            catch( Exception ex )
            {
                Trace.WriteLine( "Exception in ComponentLibraryStateListOption.IsEqualTo(IOption): " + ex.Message );
            }

            return false;
        }

        public override void Accept( IOptionVisitor visitor )
        {
            var typedVisitor = visitor as IComponentLibraryStateListOptionVisitor;
            if( typedVisitor != null )
                typedVisitor.Visit( this );
            else
                base.Accept( visitor );
        }

        public override bool SetNewValue( string newText )
        {
            // The base conversion rejects empty text, so that case is handled here. The existing
            // list is emptied in place and the call reports success, so any other holder of the
            // same list object also sees it emptied.
            if( string.IsNullOrEmpty( newText ) )
            {
                this.Value.Clear();
                return true;
            }
            return base.SetNewValue( newText );
        }

        public override string GetTypeName()
        {
            string text = TypeName;
            return text;
        }
    }
}
