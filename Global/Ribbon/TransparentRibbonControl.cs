/*
 * Swaps in custom view-info classes so that a RibbonControl decides per Windows version whether
 * its page header is drawn as glass. TransparentRibbonControl creates CustromRibbonViewInfo, which
 * creates CustomRibbonPageHeaderViewInfo, and its IsGlassHeader override makes the choice.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using System.Windows.Forms;

namespace Global.Ribbon
{
    public class TransparentRibbonControl : RibbonControl
    {
        protected override RibbonViewInfo CreateViewInfo()
        {
            return new CustromRibbonViewInfo(this);
        }
    }


    class CustromRibbonViewInfo : RibbonViewInfo
    {
        public CustromRibbonViewInfo(RibbonControl ribbon) : base(ribbon) { }

        protected override RibbonPageHeaderViewInfo CreateHeaderInfo()
        {
            return new CustomRibbonPageHeaderViewInfo(this);
        }
    }

    

    class CustomRibbonPageHeaderViewInfo : RibbonPageHeaderViewInfo
    {


        public CustomRibbonPageHeaderViewInfo(RibbonViewInfo viewInfo) : base(viewInfo) { }

        /// <summary>
        /// PreserveSig false turns a failing HRESULT into a thrown exception instead of a return
        /// code.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        public static extern bool DwmIsCompositionEnabled();

        public int count = 0;
        protected override bool IsGlassHeader
        {
            get
            {
                System.Version windowsVersion = Environment.OSVersion.Version;

                // Major versions below 6, older than Vista, never get a glass header.
                if (windowsVersion.Major < 6)
                    return false;

                // Versions 6.0 and 6.1 follow whether desktop composition is on; 6.2 and later
                // fall through to the form window-state check below.
                if (windowsVersion >= new System.Version(6, 0) && windowsVersion < new System.Version(6, 2))
                    return DwmIsCompositionEnabled();

                RibbonForm form = ViewInfo.Form;
                if (form != null)
                    return (form.WindowState == FormWindowState.Normal || form.WindowState == FormWindowState.Maximized);
                else
                    return false;
            }
        }

    }

}
