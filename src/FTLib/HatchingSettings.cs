/*
 * Holds two parallel sets of drawing settings: one for the hatch lines and one prefixed Outline.
 * Each set has color, style, width, angle, and spacing with its unit, plus a shared
 * connect-via-center flag. Two derived widths come from the spacings.
 */
using System.Drawing;

namespace FTLib
{    
    public class HatchingSettings
    {        
        #region Properties
        public Color LineColor { get; set; }
        public Color OutlineColor { get; set; }

        public LineStyle LineStyle { get; set; }
        public LineStyle OutlineStyle { get; set; }

        public double LineWidth { get; set; }
        public double OutlineWidth { get; set; }

        public double Angle { get; set; }
        public double OutlineAngle { get; set; }

        public double Spacing { get; set; }
        public double OutlineSpacing { get; set; }

        public string SpacingUnit { get; set; }
        public string OutlineSpacingUnit { get; set; }

        public bool ConnectEndPointsViaCenter { get; set; }

        #endregion

        #region Methods
        /// <summary>
        /// By default both sets draw black standard lines at the shared standard width. Their
        /// angles 45 and -45 cross at right angles, and both spacings are 5 millimetres.
        /// </summary>
        public HatchingSettings()
        {
            LineColor = Color.Black;
            OutlineColor = Color.Black;

            LineStyle = LineStyle.STY_STDLINE;
            OutlineStyle = LineStyle.STY_STDLINE;

            LineWidth = SharedResources.StandardLineWidth;
            OutlineWidth = SharedResources.StandardLineWidth;

            Angle = 45;
            OutlineAngle = -45;

            Spacing = 5.0;
            OutlineSpacing = 5.0;

            SpacingUnit = FTConvert.GetUnitLengthStr(FTUnitLength.Unit_mm);
            OutlineSpacingUnit = FTConvert.GetUnitLengthStr(FTUnitLength.Unit_mm);

            ConnectEndPointsViaCenter = false;            
        }

        /// <summary>
        /// MemberwiseClone copies each property value into a new object, and no property value gets
        /// a separate copy.
        /// </summary>
        public HatchingSettings Clone()
        {
            HatchingSettings clonedNode = (HatchingSettings)this.MemberwiseClone();
            return clonedNode;
        }

        /// <summary>
        /// The result is four times the spacing converted to millimetres, so the default 5 mm gives
        /// 20. OutlinesLineWidth does the same with the outline spacing and unit.
        /// </summary>
        public double HatchingsLineWidth
        {
            get
            {
                double spacingInMillimeters = FTConvert.LengthValue2mm(Spacing, FTConvert.GetFTUnitLength(SpacingUnit));
                double hatchingsLineWidth = spacingInMillimeters * 4;

                return hatchingsLineWidth;
            }
        }
        
        public double OutlinesLineWidth
        {
            get
            {
                double spacingInMillimeters = FTConvert.LengthValue2mm(OutlineSpacing, FTConvert.GetFTUnitLength(OutlineSpacingUnit));
                double outlinesLineWidth = spacingInMillimeters * 4;

                return outlinesLineWidth;
            }
        }
        #endregion
    }    
}
