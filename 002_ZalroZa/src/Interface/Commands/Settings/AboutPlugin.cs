/*
 * Shows an about dialog whose text comes from resource strings, with the plugin version from
 * runtime settings formatted into the main content. Because it derives from
 * ZalroZaExternalCommandBase, runtime settings are initialized before ExecuteCore runs, and
 * exceptions become a Failed result that carries their message.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using ZalroZa.Library.Errors;
using SET = ZalroZa.Settings;

namespace ZalroZa.Interface.Commands.Settings
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class AboutPlugin : ZalroZaExternalCommandBase
    {
        protected override Result ExecuteCore(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            new TaskDialog(Resources.Messages.AboutPluginTitle)
            {
                MainInstruction = Resources.Messages.AboutPluginHeader,
                MainContent = String.Format(Resources.Messages.AboutPluginText, ZalroZa.Settings.RuntimeSettings.Current.PluginVersion),
                FooterText = Resources.Messages.AboutPluginAdditionalInfo
            }.Show();
            return Result.Succeeded;
        }
    }
}
