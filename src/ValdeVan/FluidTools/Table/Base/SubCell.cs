using System;
using System.Xml;

namespace ValdeVan.FluidTools.Table.Base
{
    /// <summary>
    /// A sub cell which is part of a two dimensional grid
    /// </summary>
    public class SubCell : CellBase
    {
        /// <summary>
        /// Parent(owner) 2d-cell
        /// </summary>
        public new CellBase Parent { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SubCell(CellBase parentCell)
            : base()
        {
            if (parentCell != null)
            {
                // With a null parent the sub-cell has neither Parent nor Owner set.
                Parent = parentCell;
                OwnerTable = parentCell.OwnerTable;
            }
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="cell"></param>
        protected SubCell(SubCell cell) : base(cell)
        {
            // The copy shares the same parent cell; only this sub-cell is duplicated.
            Parent = cell.Parent;
        }

        /// <summary>
        /// Cell factory
        /// </summary>
        /// <returns></returns>
        public override CellBase CreateCopy()
        {
            var result = new SubCell(this);
            return result;
        }
        
        public override object CopyContent()
        {
            // Content is returned as is, not copied, so the caller shares the same object.
            var result = Content;
            return result;
        }

        /// <summary>
        /// Compare for equality
        /// </summary>
        public override bool IsEqualTo(CellBase other, bool checkPosition = true)
        {
            try
            {
                // Only another SubCell can be equal; the base comparison then checks the shared
                // cell data.
                var otherCell = other as SubCell;
                if (otherCell == null)
                {
                    return false;
                }
                if (ReferenceEquals(otherCell, this))
                {
                    return true;
                }
                return base.IsEqualTo(otherCell, checkPosition);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Exception in SubCell.IsEqualTo: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Save content of a SubCell
        /// </summary>
        /// <returns></returns>
        protected override bool AppendContent(XmlNode parentNode, bool exportInternalLinkReferences)
        {
            // Empty by default
            var result = true;
            // Sub-cells write no content of their own, and saving always reports success.
            return result;
        }

        /// <summary>
        /// Load the content of a SubCell
        /// </summary>
        protected override void LoadContent(XmlNode parentNode)
        {
            // Empty by default
        }

        /// <summary>
        /// Visitor accept
        /// </summary>
        /// <param name="visitor"></param>
        public override void Accept(ITableVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
