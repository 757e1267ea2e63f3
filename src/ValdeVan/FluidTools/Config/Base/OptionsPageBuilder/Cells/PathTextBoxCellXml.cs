/*
 * Describes a path textbox cell. It reuses TextCellXmlBase and replaces the "textbox" type that
 * the base constructor sets with "path-textbox".
 */
using System;

namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder.Cells
{
    public class PathTextBoxCellXml : TextCellXmlBase
    {
        #region Construction


        public PathTextBoxCellXml(string option, int colSpan)
            : base(option, colSpan)
        {
            Type = "path-textbox";
        }


        public PathTextBoxCellXml(string option) : this(option, 0)
        {
        }


        #endregion // Construction
    }
}
