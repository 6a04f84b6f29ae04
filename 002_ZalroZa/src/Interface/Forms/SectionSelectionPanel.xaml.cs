/*
 * Lets the user choose which section names of MEP spaces take part in energy analysis, and stores
 * the choice in the document's energy analysis settings. Init reads the spaces for the saved
 * phase, builds one checkbox per distinct non-empty section name, pre-checks the names already
 * saved and shows the window modally. OpenSectionSelectionPanel therefore returns only after the
 * window closes. OK rewrites the saved selection from the checked boxes and saves it, while Cancel
 * closes without saving.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using ZalroZa.Building.Architecture;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Parameters;
using ZalroZa.Resources;
using ZalroZa.Settings;

namespace ZalroZa.Interface.Forms;

public partial class SectionSelectionPanel
{
    public static void OpenSectionSelectionPanel(Document document)
    {
        var panel = new SectionSelectionPanel(document);
        panel.Init();
    }

    private Document _RevitDocument;
    ObservableCollection<CheckBoxObject> SectionsCollection = new();
    private EnergyAnalysisSettingsModel _SavedSettings;

    private SectionSelectionPanel(Document document)
    {
        InitializeComponent();
        _RevitDocument = document;

        Title = Labels.EnergyAnalysisPhaseSelectionWindowTitle;

        AllButton.Content = Labels.WindowAllButton;
        NothingButton.Content = Labels.WindowNoOneButton;
        CancelButton.Content = Labels.WindowCancelButton;
        Icon = InterfaceUtils.GetWindowIcon();
    }

    private void Init()
    {
        CloudDocument _CloudDocument = new CloudDocument(_RevitDocument);

        _SavedSettings = new EnergyAnalysisSettingsModel(_RevitDocument);
        // The phase and the other-phases flag come from the saved settings, so the list reflects
        // the phase last chosen there.
        List<CloudElement> elements = _CloudDocument.GetElements(
            BuiltInCategory.OST_MEPSpaces,
            _SavedSettings.Phase,
            _SavedSettings.DontGetOtherPhasesElements,
            true);

        // Used as a set to drop duplicate names; the bool values are never read.
        Dictionary<string, bool> sectionNamesDictionary = new Dictionary<string, bool>();
        foreach (CloudElement element in elements)
        {
            DictCloudParameter sectionNameParameter = element.GetParameter(CloudParameters.HCP_SPATIAL_ELEMENT_SECTION_NAME);
            // Spaces with an empty section name are left out of the list.
            if (sectionNameParameter.Value.AsText != "")
            {
                string sectionName = sectionNameParameter.Value.AsText;
                if (!sectionNamesDictionary.ContainsKey(sectionName))
                    sectionNamesDictionary.Add(sectionName, false);
            }
        }

        foreach (string tmp in sectionNamesDictionary.Keys)
        {
            var box = new CheckBoxObject();
            box.Name = tmp;
            if (_SavedSettings.SelectedSectionNames.ContainsKey(tmp))
                box.IsChecked = true;
            SectionsCollection.Add(box);
        }

        CheckListBox.ItemsSource = SectionsCollection;

        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        // Makes the Revit main window the owner so the dialog stays above it; the result of the
        // assignment is discarded.
        var unused = new WindowInteropHelper(this).Owner = RuntimeSettings.Current.WindowHandle.Handle;
        
        ShowDialog();
    }

    private void AllButton_Click(object sender, RoutedEventArgs e)
    {
        foreach (CheckBoxObject box in SectionsCollection)
        {
            box.IsChecked = true;
        }
    }

    private void NothingButton_Click(object sender, RoutedEventArgs e)
    {
        foreach (CheckBoxObject box in SectionsCollection)
        {
            box.IsChecked = false;
        }
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        _SavedSettings.SelectedSectionNames.Clear();
        foreach (CheckBoxObject box in CheckListBox.Items)
        {
            if (box.IsChecked)
            {
                // Names came from dictionary keys, so they are unique and Add cannot meet a
                // duplicate key here.
                _SavedSettings.SelectedSectionNames.Add(box.Name, false);
            }
        }

        // An empty selection only raises a warning; it is still saved.
        if (_SavedSettings.SelectedSectionNames.Count == 0)
        {
            MessageWindow.Warning(Messages.EnergyAnalysisNoSectionSelected);
        }

        _SavedSettings.Save();
        Close();
    }
}
