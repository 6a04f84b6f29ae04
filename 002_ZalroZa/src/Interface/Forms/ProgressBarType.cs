/*
 * Three display modes: percent with text, percent only, text only.
 */
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Thread = System.Threading.Thread;

namespace ZalroZa.Interface.Forms
{
    public enum ProgressBarType
    {
        PERCENT_TEXT,
        PERCENT,
        TEXT,
    }
}
