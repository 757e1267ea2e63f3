/*
 * Declares visits for a whole Table2D, a SubCell and a TextCell.
 */
namespace ValdeVan.FluidTools.Table.Base
{
    public interface ITableVisitor
    {
        void Visit(Table2D table);
        void Visit(SubCell subCell);
        void Visit(TextCell textCell);
    }
}
