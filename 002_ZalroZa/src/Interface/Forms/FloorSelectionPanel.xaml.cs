/*
 * Shows the document's levels as a modal checklist and stores the checked ones in the energy
 * analysis settings. Init reads the levels through CloudDocument, pre-checks each level whose
 * elevation is already a key in SelectedLevels, binds the collection to the list and blocks in
 * ShowDialog. All and None only flip the bound items. Cancel closes without touching the settings.
 * OK rebuilds SelectedLevels as elevation-to-name pairs and saves them.
 */
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;
using ZalroZa.Resources;
using ZalroZa.Settings;
using Autodesk.Revit.DB;
using ZalroZa.DB;
using ZalroZa.Building.Architecture;
using System.Collections.ObjectModel;
using ZalroZa.Library;
namespace ZalroZa.Interface.Forms {
    public partial class FloorSelectionPanel : Window {

        private Document _RevitDocument;

        private EnergyAnalysisSettingsModel _SavedSettings;

        private ObservableCollection<CheckBoxObject> LevelsCollection = new ObservableCollection<CheckBoxObject>();

        #region Основное

        /// <summary>
        /// Private, so the window is reached only through OpenFloorSelectionPanel, which also runs
        /// Init; the constructor sets only captions and the icon.
        /// </summary>
        private FloorSelectionPanel(Document document) {
            InitializeComponent();
            _RevitDocument = document;
            Title = Labels.EnergyAnalysisSelectionLevelsWindowTitle;
            AllButton.Content = Labels.WindowAllButton;
            NothingButton.Content = Labels.WindowNoOneButton;
            CancelButton.Content = Labels.WindowCancelButton;
            Icon = InterfaceUtils.GetWindowIcon();
        }

        public static void OpenFloorSelectionPanel(Document document) {
            var window = new FloorSelectionPanel(document);
            window.Init();
        }

        private void Init() {
            var doc = new CloudDocument(_RevitDocument);
            _SavedSettings = new EnergyAnalysisSettingsModel(_RevitDocument);
            foreach (var cloudElement in doc.GetElements(BuiltInCategory.OST_Levels, "", false, true)) {
                var level = cloudElement.Element as Level;
                var toAdd = new LevelCheckBoxObject {
                    Name = level.Name,
                    Elevation = level.Elevation
                };
                // The saved selection is matched by exact elevation value, not by element id, so a
                // level whose elevation changed since the last save comes up unchecked.
                if (_SavedSettings.SelectedLevels.ContainsKey(level.Elevation)) {
                    toAdd.IsChecked = true;
                }
                LevelsCollection.Add(toAdd);
            }

            CheckListBox.ItemsSource = LevelsCollection;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Makes the host window's handle the owner so the dialog stays in front of it; the
            // helper object itself is not kept.
            new System.Windows.Interop.WindowInteropHelper(this) { Owner = RuntimeSettings.Current.WindowHandle.Handle };
            ShowDialog();
        }

        #endregion




        #region OnClick
        private void AllButton_Click(object sender, RoutedEventArgs e) {
            foreach (LevelCheckBoxObject obj in LevelsCollection) {
                obj.IsChecked = true;
            }
        }

        private void NothingButton_Click(object sender, RoutedEventArgs e) {
            foreach (LevelCheckBoxObject obj in LevelsCollection) {
                obj.IsChecked = false;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e) {
            // The dictionary is rebuilt from scratch, so unchecked levels drop out of the saved
            // selection.
            _SavedSettings.SelectedLevels.Clear();
            foreach (LevelCheckBoxObject obj in CheckListBox.Items) {
                // Keys are elevations: when two checked levels share one elevation, only the first
                // in list order is stored, under its name.
                if (obj.IsChecked == true && !_SavedSettings.SelectedLevels.ContainsKey(obj.Elevation)) {
                    _SavedSettings.SelectedLevels.Add(obj.Elevation, obj.Name);
                }
            }
            // This is only a warning: an empty selection is still saved and the window still
            // closes.
            if (_SavedSettings.SelectedLevels.Count == 0) {
                MessageWindow.Warning(Messages.EnergyAnalysisNoFloorSelected);
            }
            _SavedSettings.Save();
            Close();
        }
        #endregion
    }
}
