using System;
using System.Diagnostics;

using ValdeVan.FluidTools.Config.Base.IO;
using ValdeVan.FluidTools.Config.Base.Templates;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    /// <summary>
    /// Holds a TemplateTree; the default is a separate copy, so editing Value leaves the default
    /// unchanged.
    /// </summary>
    public class TemplateTreeOption : GenericOption<TemplateTree>
    {
        public static readonly string Identifier = "template-tree";

        public TemplateTreeOption( string ident, TemplateTree value )
            : base( ident, value, (value != null) ? value.CreateCopy() : null )
        {
            IsNullable = true;
        }

        public TemplateTreeOption( string ident, string rootNodeDisplayName, string directory )
            : this( ident, new TemplateTree( rootNodeDisplayName, directory ) )
        {
        }

        protected TemplateTreeOption( TemplateTreeOption copy )
            : base( copy )
        {
        }

        public override IOption CreateCopy()
        {
            IOption copy = new TemplateTreeOption( this );
            return copy;
        }

        protected override TemplateTree CreateCopyOf( TemplateTree value )
        {
            // Throws on a null value; callers that copy a null tree would fail here.
            TemplateTree copy = value.CreateCopy();
            return copy;
        }

        public override bool IsEqualTo( IOption other )
        {
            try
            {
                if ( !( other is TemplateTreeOption that ) )
                    return false;
                else if ( ReferenceEquals( that, this ) )
                    return true;
                else if ( Value == null && that.Value != null )
                    return false;
                else if ( Value != null && that.Value == null )
                    return false;
				// The trees are compared first, and only then the base comparison runs; any
				// exception counts as not equal.
				if (Value != null && that.Value != null && !Value.IsEqualTo(that.Value))
					return false;
                else
                    return base.IsEqualTo( that );

            }
            catch ( Exception exc )
            {
                Trace.WriteLine( "Exception in TemplateTreeOption.IsEqualTo(IOption): " + exc.Message );
            }
            return false;
        }

        public override void Accept( IOptionVisitor visitor )
        {
            if ( visitor is ITemplateTreeOptionVisitor templateTreeOptionVisitor )
                templateTreeOptionVisitor.Visit( this );
            else
                base.Accept( visitor );
        }

        public override bool SetNewValue( string newValue )
        {
            // Keeps a custom item service across parsing, because the tree built from the text
            // does not carry it.
            ITemplateItemService pendingService = null;
            if ( Value != null && Value.UsingDefaultService )
                pendingService = Value.ItemService;

            bool retVal = base.SetNewValue( newValue );
            if ( retVal )
            {
                if ( Value != null )
                    Value.ItemService = pendingService;
                return true;
            }
            else
                return false;
        }

        public override bool IsDefault()
        {
            // A null Value counts as default only when the default is null as well.
            bool isDefault = ( Value == null ) ? DefaultValue == null : Value.IsEqualTo( DefaultValue );
            return isDefault;
        }

        public override void Reset()
        {
            Value = ( DefaultValue != null ) ? DefaultValue.CreateCopy() : null;
        }

        public override string GetTypeName()
        {
            return Identifier;
        }
    }
}
