/*
 * Holds one controller binding: a controller number plus either a single axis read through getVal
 * or an axis pair read through getWheel.
 */
namespace FTLib
{
    #region Settings structure
    internal struct ControllerAxisSetting
    {
        public int controllerNumber;
        public int axis;
        public int axis2;
        public GetVal getVal;
        public GetWheel getWheel;
        
        /// <summary>
        /// Single-axis form: axis2 becomes -1 and getWheel null, so only getVal is filled.
        /// </summary>
        public ControllerAxisSetting(int controllerNumber, int axis, GetVal getVal)
        {
            this.controllerNumber = controllerNumber;
            this.axis = axis;
            this.getVal = getVal;
            axis2 = -1;
            getWheel = null;
        }

        /// <summary>
        /// Two-axis form: getVal stays null, so which of getVal and getWheel is set shows which
        /// constructor was used.
        /// </summary>
        public ControllerAxisSetting(int controllerNumber, int axis, int axis2, GetWheel getWheel)
        {
            this.controllerNumber = controllerNumber;
            this.axis = axis;
            this.axis2 = axis2;
            this.getWheel = getWheel;
            getVal = null;
        }
    }
    #endregion    
}
