// Plain stand-in for the DevExpress WinForms suite, which no registry serves: XtraForm is a plain
// Form, and a folder action (ItemClickEventHandler) is called with an empty ItemClickEventArgs.
using System;

namespace DevExpress.XtraEditors
{
    public class XtraForm : System.Windows.Forms.Form
    {
    }
}

namespace DevExpress.XtraBars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
    }
}
