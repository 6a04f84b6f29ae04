/*
 * Builds the plugin's Revit ribbon: one tab, then panels for project, energy-analysis and about
 * commands. Each button is a PushButtonData that names this assembly's file and the full class
 * name of the command Revit instantiates when the button is pressed. Icons come from
 * InterfaceUtils.GetIconImage. The single shared instance remembers whether the menu was built, so
 * CreateMenu is meant to run once per application session; a second call throws.
 */
using System.Reflection;
using Autodesk.Revit.UI;
using ZalroZa.Interface.Commands.Architecture;
using ZalroZa.Interface.Commands.EnergyAnalysis;
using ZalroZa.Settings;
using Image = System.Windows.Controls.Image;

namespace ZalroZa.Interface
{
    class MainMenu
    {
        /// <summary>
        /// Set only after every panel and button has been added, so an exception partway through
        /// leaves it false.
        /// </summary>
        private bool MenuCreated = false;

        private static MainMenu _Instance;
        private MainMenu() { }
        /// <summary>
        /// Created on first read; later reads return the same object, which is how the MenuCreated
        /// flag persists between calls.
        /// </summary>
        public static MainMenu Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MainMenu();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Expects the application object passed to the add-in at startup; the tab and panel names
        /// come from resource strings.
        /// </summary>
        public void CreateMenu(UIControlledApplication application)
        {
            // Guards against adding a duplicate tab and panels, which a second run would otherwise
            // attempt.
            if (MenuCreated)
            {
                throw new System.Exception(Resources.UnknownErrors.MenuAllreadyBeenCreated);
            }

            // Revit loads each command class from this assembly file, so every button below passes
            // this path.
            var assemblyPath = Assembly.GetExecutingAssembly().Location;
            var ribbonPanelName = Resources.MainMenu.PluginTabName;

            // The tab name is passed again to each CreateRibbonPanel call so the panels land
            // inside this tab.
            application.CreateRibbonTab(ribbonPanelName);

            #region Проекты
            var projectButtonsPanel = application.CreateRibbonPanel(ribbonPanelName, Resources.MainMenu.ProjectPanel);

            // The command class is named by a literal string here, so a namespace or class rename
            // is not caught at compile time, unlike the typeof-based names further down.
            var projectAddParametersPushButtonData = new PushButtonData(
                "project_attachParameters",
                Resources.MainMenu.ProjectPanel_AddParameters,
                assemblyPath,
                "ZalroZa.Interface.Commands.Project.AttachParameters")
            {
                ToolTip = Resources.MainMenu.ProjectPanel_AddParametersToolTip,
                LargeImage = InterfaceUtils.GetIconImage("Project.AttachParameters.png")
            };

            projectButtonsPanel.AddItem(projectAddParametersPushButtonData);
            #endregion

            #region Энергоанализ
            var energyAnalysisButtonsPanel = application.CreateRibbonPanel(ribbonPanelName, Resources.MainMenu.EnergyAnalysisPanel);

            // A pulldown has no command of its own; it only groups the push buttons added to it
            // below.
            var createSpacesData = new PulldownButtonData(
                "energyAnalysis_spaceCreation",
                Resources.MainMenu.EnergyAnalysis_SpaceCreation)
            {
                ToolTip = Resources.MainMenu.EnergyAnalysis_SpaceCreationToolTip,
                LargeImage = InterfaceUtils.GetIconImage("EnergyAnalysis.CreateSpaces.png")
            };

            // AddItem returns a RibbonItem; the cast yields the PulldownButton needed for
            // AddPushButton.
            var pulldownButton = energyAnalysisButtonsPanel.AddItem(createSpacesData) as PulldownButton;

            // GetFullClassName(typeof(...)) ties the class name to the compiled type, so renaming
            // the command class keeps the button valid.
            var createSpacesByRoomsData = new PushButtonData(
                "energyAnalysis_spaceCreationByRooms",
                Resources.MainMenu.EnergyAnalysis_SpaceCreationByRooms,
                assemblyPath,
                GetFullClassName(typeof(CreateSpacesByRooms)))
            {
                ToolTip = Resources.MainMenu.EnergyAnalysis_SpaceCreationByRoomsToolTip,
                LargeImage = InterfaceUtils.GetIconImage("EnergyAnalysis.CreateSpaces.Rooms.png")
            };

            pulldownButton.AddPushButton(createSpacesByRoomsData);

            var createSpacesByEnclosedContoursData = new PushButtonData(
                "energyAnalysis_spaceCreationByContours",
                Resources.MainMenu.EnergyAnalysis_SpaceCreationInEnclosedContours,
                assemblyPath,
                GetFullClassName(typeof(CreateSpacesByContours)))
            {
                ToolTip = Resources.MainMenu.EnergyAnalysis_SpaceCreationInEnclosedContoursToolTip,
                LargeImage = InterfaceUtils.GetIconImage("EnergyAnalysis.CreateSpaces.Contours.png")
            };

            pulldownButton.AddPushButton(createSpacesByEnclosedContoursData);

            // Text and tooltip here are literal strings rather than resource lookups, so they stay
            // the same whatever the resource language.
            var createSpacesFromIfcData = new PushButtonData(
                    "energyAnalysis_spaceCreationFromIfc",
                    "From Ifc file",
                    assemblyPath,
                    GetFullClassName(typeof(CreateSpacesFromIfc)))
            {
                ToolTip = "Create spaces from Ifc file.",
                LargeImage = InterfaceUtils.GetIconImage("EnergyAnalysis.CreateSpaces.Ifc.png")
            };

            pulldownButton.AddPushButton(createSpacesFromIfcData);

            // Added directly to the panel, not to the pulldown, and shown with the same image as
            // the heating-load button.
            var boundingBoxSettingsData = new PushButtonData(
               "energyAnalysis_boundingBoxSettings",
               Resources.MainMenu.EnergyAnalysis_BoundingBoxSetting,
               assemblyPath,
               GetFullClassName(typeof(BoundingBoxSettingsCommand)))
            {
                ToolTip = Resources.MainMenu.EnergyAnalysis_BoundingBoxSettingsToolTip,
                LargeImage = InterfaceUtils.GetIconImage("EnergyAnalysis.HeatingLoadCalculation.png")
            };

            energyAnalysisButtonsPanel.AddItem(boundingBoxSettingsData);

            var heatingLoadCalculationData = new PushButtonData(
                "energyAnalysis_heatingLoadCalculation",
                Resources.MainMenu.EnergyAnalysis_HeatingLoadCalculation,
                assemblyPath,
                GetFullClassName(typeof(HeatingLoadCalculation)))
            {
                ToolTip = Resources.MainMenu.EnergyAnalysis_HeatingLoadCalculationToolTip,
                LargeImage = InterfaceUtils.GetIconImage("EnergyAnalysis.HeatingLoadCalculation.png")
            };

            energyAnalysisButtonsPanel.AddItem(heatingLoadCalculationData);

            #endregion

            #region О программе
            var aboutPluginButtonsPanel = application.CreateRibbonPanel(ribbonPanelName, Resources.MainMenu.AboutPanel);

            var aboutData = new PushButtonData(
                "settings_aboutPlugin",
                Resources.MainMenu.AboutPanel_About,
                assemblyPath,
                "ZalroZa.Interface.Commands.Settings.AboutPlugin")
            {
                ToolTip = Resources.MainMenu.AboutPanel_AboutToolTip,
                LargeImage = InterfaceUtils.GetIconImage("Settings.AboutPlugin.png")
            };

            aboutPluginButtonsPanel.AddItem(aboutData);
            #endregion

            // Marks success only at the very end; see the check at the top of this method.
            MenuCreated = true;
        }

        /// <summary>
        /// Returns the namespace-qualified type name that PushButtonData needs; a null type throws
        /// ArgumentNullException, and so does a type whose FullName is null.
        /// </summary>
        private static string GetFullClassName(System.Type type)
        {
            return type?.FullName
                ?? throw new System.ArgumentNullException(nameof(type));
        }
    }
}
