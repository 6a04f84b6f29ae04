/*
 * Message plumbing for the plugin's dialogs. MessagesList collects message items and joins them
 * into newline-separated text. JtWindowHandle wraps a native window handle as a WinForms
 * IWin32Window. MessageWindow shows Revit TaskDialogs for unknown errors, known errors,
 * information and warnings, taking titles and headers from resource strings.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using ZalroZa.Utils;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;

namespace ZalroZa.Interface
{
    /// <summary>
    /// ToString returns Text, which lets string.Join in MessagesList.GetText produce the plain
    /// message text.
    /// </summary>
    public class MessageItem
    {
        public string Text = "";
        public MessageItem(string text)
        {
            Text = text;
        }
        public override string ToString()
        {
            return Text;
        }
    }
    public class MessagesList
    {
        /// <summary>
        /// Protected so derived lists can work on the same storage.
        /// </summary>
        protected List<MessageItem> _Messages = new List<MessageItem>();

        /// <summary>
        /// Returns the live list, not a copy; changes made through it change this object.
        /// </summary>
        public List<MessageItem> GetMessages()
        {
            return _Messages;
        }

        public void Add(MessageItem message)
        {
            _Messages.Add(message);
        }

        public void Add(string message)
        {
            _Messages.Add(new MessageItem(message));
        }

        public void Clear()
        {
            _Messages.Clear();
        }

        public string GetText()
        {
            // Example: items "a" and "b" give "a\nb"; an empty list gives an empty string.
            return string.Join("\n", _Messages);
        }

        public int Count()
        {
            return _Messages.Count;
        }
    }

    /// <summary>
    /// Holds a raw window handle so it can be passed wherever WinForms expects an IWin32Window
    /// owner.
    /// </summary>
    public class JtWindowHandle : IWin32Window
    {
        private System.IntPtr _hwnd;

        public JtWindowHandle(System.IntPtr h)
        {
            _hwnd = h;
        }

        public System.IntPtr Handle
        {
            get { return _hwnd; }
        }
    }
    public static class MessageWindow
    {
        public static void UnknownError(string message)
        {
            // The text resource is used as a format string, with the message placed into its {0}
            // slot.
            TaskDialog messageForm = new TaskDialog(Resources.UnknownErrors.ResourceManager.GetString("UnknownErrorOccuredTitle"))
            {
                MainInstruction = Resources.UnknownErrors.ResourceManager.GetString("UnknownErrorOccuredHeader"),
                MainContent = string.Format(Resources.UnknownErrors.ResourceManager.GetString("UnknownErrorOccuredText"), message)
            };

            messageForm.Show();
        }

        public static void KnownError(string message, string description = "")
        {
            TaskDialog messageForm = new TaskDialog(Resources.KnownErrors.ResourceManager.GetString("ErrorOccuredTitle"));
            messageForm.MainInstruction = message;

            // An empty description leaves MainContent unset, so only the main instruction appears.
            if (description != "")
            {
                messageForm.MainContent = description;
            }

            messageForm.Show();
        }

        public static void Info(string title, string message, string description = "")
        {
            TaskDialog messageForm = new TaskDialog(title)
            {
                MainInstruction = message
            };

            if (description != "")
            {
                messageForm.MainContent = description;
            }

            messageForm.Show();
        }

        /// <summary>
        /// Wraps the single warning so both overloads share one dialog path.
        /// </summary>
        public static void Warning(string warning)
        {
            Warning(new List<string>() { warning });
        }

        public static void Warning(List<string> warnings)
        {
            // No dialog at all for an empty list; a null list throws on Count.
            if (warnings.Count == 0)
            {
                return;
            }

            TaskDialog messageForm = new TaskDialog(Resources.Warnings.WarningsTitle)
            {
                MainInstruction = Resources.Warnings.WarningsHeader,
                MainContent = ScalarValueUtils.ConvertToString(warnings, "\n")
            };

            messageForm.Show();
        }

    }
}
