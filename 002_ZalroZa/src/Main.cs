using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using ZalroZa.Interface;
using ZalroZa.Settings;
using ZalroZa.Interface.Forms;
using ZalroZa.Parameters;

namespace ZalroZa
{
    public class Main : IExternalApplication
    {
        /// <summary>
        /// Executed on Revit start (Implements IExternalApplication.OnStartup().
        /// At the moment, simply calls <see cref="SetupOnStartup"/>.
        /// </summary>
        /// <param name="application">An object that represents current Revit application.</param>
        /// <returns>
        /// Returns Autodesk.Revit.UI.Result.Succeeded.
        /// </returns>
        public Result OnStartup(UIControlledApplication application)
        {
            // Always reports success, because setup failures are caught and shown instead of being
            // returned to Revit.
            SetupOnStartup(application);
            return Result.Succeeded;
        }


        private static void SetupOnStartup(UIControlledApplication application)
        {
            try
            {
                // Settings are initialized before the menu is built. If initialization throws, no
                // menu is created.
                RuntimeSettings.Initialize(application);
                MainMenu.Instance.CreateMenu(application);
            }
            catch (Exception ex)
            {
                // Catching here keeps an exception from escaping OnStartup. The message and stack
                // trace go to the user in a warning window.
                ZalroZa.Interface.Forms.WarningWindow.OpenWarningWindow("Возникла ошибка", ex.Message + "\nStack trace: " + ex.StackTrace, ex, WarningMode.DEFAULT_WARNING);
            }
        }


        /// <summary>
        /// Executed on Revit shutdown (Implements IExternalApplication.OnShutdown().
        /// </summary>
        /// <param name="application">An object that represents current Revit application.</param>
        /// <returns>
        /// Returns Autodesk.Revit.UI.Result.Succeeded always.
        /// </returns>
        public Result OnShutdown(UIControlledApplication application)
        {
            // There is nothing to release on shutdown.
            return Result.Succeeded;
        }
    }
}
