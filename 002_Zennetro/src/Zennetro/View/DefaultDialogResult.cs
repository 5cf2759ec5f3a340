/*
 * Defines the button sets a dialog can offer and the results it can report back.
 */
using System.Windows.Controls;

namespace Zennetro.View
{
    public enum enButtonsOpt
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
        Custom,
        None
    }
    public enum enDlgResult
    {
        OK,
        Yes,
        No,
        Go,
        Later,
        Cancel
    }
}
