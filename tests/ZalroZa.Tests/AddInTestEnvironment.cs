using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ZalroZa.Settings;
using RevitApplication = Autodesk.Revit.ApplicationServices.Application;

namespace ZalroZa.Tests
{
    /// <summary>
    /// Plays Revit's part for a test: a host application with an open stand-in document, handed to
    /// the add-in's settings as a command would hand it over.
    /// </summary>
    internal static class AddInTestEnvironment
    {
        public static string OutputDirectory => RuntimeSettings.GetExecutingDirectory();

        public static UIApplication Open(Document document)
        {
            var uiApp = new UIApplication { Application = new RevitApplication(), ActiveUIDocument = new UIDocument(document) };
            document.Application = uiApp.Application;
            RuntimeSettings.Initialize(uiApp);
            return uiApp;
        }

        /// <summary>
        /// The add-in names its files with Windows separators ("Files\SPF\..."); on this machine
        /// such a name is one file, so the shipped file is copied under it too.
        /// </summary>
        public static void ProvideWindowsPath(string relativePath)
        {
            var source = Path.Combine(OutputDirectory, relativePath);
            File.Copy(source, Path.Combine(OutputDirectory, relativePath.Replace('/', '\\')), true);
        }
    }
}
