/*
 * Picks the native window behind a RichTextBox when its handle is created: either the RichEdit50W
 * class from msftedit.dll or the default class, optionally with a transparent extended style. The
 * static UseRtfDll switch is shared by every instance and is read only inside CreateParams. It
 * therefore affects only handles created after it is set. The library is loaded once and its
 * module handle is kept in a static field.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FTLib
{
    /// <summary>
    /// RichTextBox using msftedit.dll (RichEdit50W) or a transparent window style
    /// </summary>
    public class FTRichTextBox : RichTextBox
    {
        /// <summary>
        /// Zero until the first handle is created with the switch on; after a successful load it is
        /// reused and never loaded again.
        /// </summary>
        static IntPtr libPointer;

        private bool transparent;

        private static bool _useRtfDll;

        #region fncs

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr LoadLibrary(string path);
        #endregion

        public static bool UseRtfDll {
            get { return _useRtfDll; }
            set { _useRtfDll = value; }
        }

        public FTRichTextBox(bool transparent)
        {
            this.transparent = transparent;
        }
        
        /// <summary>
        /// Libloading TextHandlinginit
        /// </summary>
        /// <returns></returns>
        protected override CreateParams CreateParams
        {            
            get
            {                
                if (_useRtfDll)
                {
                    if (libPointer == IntPtr.Zero)
                    {
                        libPointer = LoadLibrary("msftedit.dll");
                        
                        // LoadLibrary returns zero on failure, and any value below 32 is treated
                        // the same way, so handle creation is aborted with the last Win32 error.
                        if ((long)libPointer < 32)
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error(), "Unable to load msftedit.dll");
                        }
                    }
                    
                    CreateParams p = base.CreateParams;
                    p.ClassName = "RichEdit50W";                
                    if (Multiline)
                    {
                        // Horizontal scrolling is added only when word wrap is off.
                        if ((ScrollBars & RichTextBoxScrollBars.Horizontal) != 0 && !WordWrap)
                        {
                            p.Style |= 0x00100000; //WS_HSCROLL
                            // The Forced values of RichTextBoxScrollBars carry the 0x10 bit, which
                            // keeps the bar visible but disabled when there is nothing to scroll.
                            if (((int)ScrollBars & 0x10) != 0) p.Style |= 0x2000; //ES_DISABLENOSCROLL
                        }
                        if ((ScrollBars & RichTextBoxScrollBars.Vertical) != 0)
                        {
                            p.Style |= 0x00200000; //WS_VSCROLL
                            if (((int)ScrollBars & 0x10) != 0) p.Style |= 0x2000; //ES_DISABLENOSCROLL
                        }
                    }
                    // Swaps the flat border for a sunken client edge on the new window class.
                    if (BorderStyle.FixedSingle == BorderStyle //WinForms adds WS_BORDER to CreateParams.Style, overriding the default CreateParams property implementation
                        && (p.Style & 0x00800000) != 0) //WS_BORDER
                    {
                        p.Style &= ~0x00800000; //WS_BORDER
                        p.ExStyle |= 0x200; //WS_EX_CLIENTEDGE
                    }
                    return p;
                }
                else
                {
                    CreateParams parms = base.CreateParams;
                    if (transparent)
                    {
                        // Sibling windows beneath are painted first, so the transparent back color
                        // shows them through the text box.
                        parms.ExStyle |= 0x20; //WS_EX_TRANSPARENT
                    }
                    return parms;
                }
            }
        }
    }
}
