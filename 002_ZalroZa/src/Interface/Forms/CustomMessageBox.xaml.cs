/*
 * Three message box modes: default warning, warning without cancel, and error.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ZalroZa.Library;
using ZalroZa.Resources;
using ZalroZa.Utils;

namespace ZalroZa.Interface.Forms
{
    public enum WarningMode
    {
        DEFAULT_WARNING,
        NO_CANCEL_WARNING,
        DEFAULT_ERROR,
    }
}
