// Plays Revit's part for the add-in, with the Revit stand-in: starts the add-in, lists the ribbon
// it built, runs the command a button names on a stand-in document, and raises Idling.
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitApplication = Autodesk.Revit.ApplicationServices.Application;

// Runs the add-in's life once through. OnStartup has to come first, because the ribbon it fills is
// read back afterwards. One hand-built UIApplication then serves both the About command and the
// Idling event, and OnShutdown ends the run.
var revit = new UIControlledApplication();
var addIn = new ZalroZa.Main();
Console.WriteLine($"OnStartup: {addIn.OnStartup(revit)}");

foreach (var panel in revit.RibbonPanels)
{
    Console.WriteLine($"{panel.TabName} / {panel.Name}");
    foreach (var item in panel.Items)
    {
        // A pulldown's own data is skipped and only the buttons inside it are listed, while any
        // other item lists its own data. OfType then drops every entry that is not a push button.
        var buttons = item is PulldownButton pulldown ? pulldown.Buttons.Select(b => b.Data) : new[] { item.Data };
        foreach (var button in buttons.OfType<PushButtonData>())
        {
            Console.WriteLine($"    {button.Text}: {button.ClassName}");
        }
    }
}

var document = new Document("Example");
document.Add(new ProjectInfo { Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation) });
var uiApp = new UIApplication { Application = new RevitApplication(), ActiveUIDocument = new UIDocument(document) };
document.Application = uiApp.Application;

// The command is found by the class name its button carries, and First throws if no button names a
// class ending in .AboutPlugin.
var about = revit.RibbonPanels.SelectMany(p => p.Items).Select(i => i.Data).OfType<PushButtonData>().First(b => b.ClassName.EndsWith(".AboutPlugin"));
var command = (IExternalCommand)typeof(ZalroZa.Main).Assembly.CreateInstance(about.ClassName);
var message = string.Empty;
Console.WriteLine($"{about.ClassName}: {command.Execute(new ExternalCommandData { Application = uiApp }, ref message, new ElementSet())}");
// Shown holds the dialogs the command opened, printed once Execute has returned.
foreach (var dialog in TaskDialog.Shown)
{
    Console.WriteLine($"    [{dialog.Title}] {dialog.MainInstruction} {dialog.MainContent} {dialog.FooterText}");
}

revit.RaiseIdling(uiApp);
Console.WriteLine("Idling raised; no page event was queued.");
Console.WriteLine($"OnShutdown: {addIn.OnShutdown(revit)}");
