using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ZalroZa.Core;
using ZalroZa.Library;
using ZalroZa.Resources;
using ZalroZa.Resources.Settings;
using ZalroZa.Revit;
using ZalroZa.Settings.Architecture;
using ZalroZa.Utils;

namespace ZalroZa.Interface.Forms
{
    /// <summary>
    /// Button and icon set for the message box.
    /// </summary>
    public enum WarningMode
    {
        DEFAULT_WARNING,
        NO_CANCEL_WARNING,
        DEFAULT_ERROR,
    }
}
