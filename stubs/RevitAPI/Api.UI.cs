// Stand-in for the Revit UI API (the host program, which is not to be had here): the ribbon keeps
// the tab, panels and buttons it is given; a task dialog is recorded and answers nothing.
using System.Collections.Generic;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// The ribbon types keep the tabs, panels and buttons they are given in lists that can be
    /// inspected, and Idling fires only when RaiseIdling is called.
    /// </summary>
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; set; }

        public ApplicationServices.Application Application { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        public View ActiveView { get; set; }

        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    public class UIControlledApplication
    {
        /// <summary>
        /// Raised when Revit is idle, with the UIApplication as its sender.
        /// </summary>
        public event System.EventHandler<Events.IdlingEventArgs> Idling;

        /// <summary>
        /// Plays Revit's part: raises Idling once.
        /// </summary>
        public void RaiseIdling(UIApplication uiApplication) => Idling?.Invoke(uiApplication, new Events.IdlingEventArgs());

        public List<string> RibbonTabs { get; } = new List<string>();

        public List<RibbonPanel> RibbonPanels { get; } = new List<RibbonPanel>();

        /// <summary>
        /// A tab name that already exists is added again here, where Revit throws.
        /// </summary>
        public void CreateRibbonTab(string tabName) => RibbonTabs.Add(tabName);

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new RibbonPanel { TabName = tabName, Name = panelName };
            RibbonPanels.Add(panel);
            return panel;
        }
    }

    public class RibbonPanel
    {
        public string TabName { get; set; }

        public string Name { get; set; }

        public List<RibbonItem> Items { get; } = new List<RibbonItem>();

        /// <summary>
        /// Any data that is not PulldownButtonData becomes a PushButton here, while Revit creates
        /// the item kind that matches the data, such as a split button or a text box.
        /// </summary>
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = itemData is PulldownButtonData ? new PulldownButton() : new PushButton();
            item.Data = itemData;
            Items.Add(item);
            return item;
        }
    }

    public class RibbonItemData
    {
        public RibbonItemData(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }

        public string Text { get; set; }

        public string ToolTip { get; set; }
    }

    public class ButtonData : RibbonItemData
    {
        public ButtonData(string name, string text) : base(name, text)
        {
        }

        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text)
        {
        }
    }

    public class RibbonItem
    {
        public RibbonItemData Data { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
    }

    public class PushButton : RibbonButton
    {
    }

    public class PulldownButton : RibbonButton
    {
        public List<PushButton> Buttons { get; } = new List<PushButton>();

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var button = new PushButton { Data = buttonData };
            Buttons.Add(button);
            return button;
        }
    }

    public enum TaskDialogCommonButtons
    {
        None = 0,
        Ok = 1,
        Yes = 2,
        No = 4,
        Cancel = 8
    }

    public enum TaskDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    /// <summary>
    /// No dialog shows here: each one shown is kept in <see cref="Shown"/>, and it answers None.
    /// </summary>
    public class TaskDialog
    {
        public static List<TaskDialog> Shown { get; } = new List<TaskDialog>();

        public TaskDialog(string title)
        {
            Title = title;
        }

        public string Title { get; }

        public string MainInstruction { get; set; }

        public string MainContent { get; set; }

        public string FooterText { get; set; }

        public TaskDialogCommonButtons CommonButtons { get; set; }

        public TaskDialogResult Show()
        {
            Shown.Add(this);
            return TaskDialogResult.None;
        }

        public static TaskDialogResult Show(string title, string mainInstruction) =>
            new TaskDialog(title) { MainInstruction = mainInstruction }.Show();
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : System.EventArgs
    {
    }
}
