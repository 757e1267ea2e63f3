/*
 * Bit flags that choose which outer borders and inner grid lines of a table apply; values combine
 * by OR, so Left | Top is 3.
 */
using System;

namespace ValdeVan.FluidTools.Table.Base
{
    [Flags]
    public enum BorderFlags
    {
        Left              = 1,       
        Top               = 1 << 1,  
        Right             = 1 << 2,    
        Bottom            = 1 << 3,    
        InnerVertical     = 1 << 4,   
        InnerHorizontal   = 1 << 5, 
    }
}
