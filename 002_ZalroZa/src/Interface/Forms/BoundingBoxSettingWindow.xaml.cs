/*
 * Dialog that collects a horizontal bound (the id of an element stored as the fill region) and
 * vertical bounds (top and bottom levels), and returns them as a ModelCollectorSettingsDto. The
 * constructor loads the document's levels into a new view model, applies any saved ids and then
 * validates the selection. OK checks the choices before closing with a true result, and
 * GetSettings then turns the view model back into ids. The Select button closes the window with
 * IsSelectingObject set instead of a dialog result.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZalroZa.Interface.Forms.ViewModels;
using ZalroZa.Resources;
using ModelCollectorSettingsDto = ZalroZa.DataModels.ModelCollectorSettingsDto;

namespace ZalroZa.Interface.Forms;

public partial class BoundingBoxSettingWindow : Window
{
    /// <summary>
    /// Typed view of DataContext. It is valid only after the constructor assigns the view model, so
    /// every method that uses it depends on that step.
    /// </summary>
    private BoundingBoxSettingsViewModel ViewModel => (BoundingBoxSettingsViewModel) DataContext;
    private readonly UIApplication _uiApp;
    /// <summary>
    /// Set when the window closes so the user can pick a region in the model. That path leaves
    /// DialogResult unset, so this flag is what tells it apart from Cancel.
    /// </summary>
    public bool IsSelectingObject { get; set; }

    public BoundingBoxSettingWindow(UIApplication uiApp, ModelCollectorSettingsDto existingSettings)
    {
        _uiApp = uiApp ?? throw new ArgumentNullException(nameof(uiApp));

        InitializeComponent();
        
        // The view model must exist before LoadLevels and SetLevels reach it through the ViewModel
        // property. Levels must also be loaded before SetLevels looks up the saved ids among them.
        DataContext = new BoundingBoxSettingsViewModel();

        LoadLevels();

        SetLevels(existingSettings);
        SetFilledRegion(existingSettings);
        ViewModel.ValidateSelection();

        Title = Labels.BoundingBoxSettingsTitle;
        
        HorizontalBoundLabel.Content = Labels.BoundingBoxHorizontalBounds;
        RegionLabel.Content = Labels.BondingBoxHorizontalBoundLabel;
        SelectButton.Content = Labels.WindowSelectButton;
        ClearButton.Content = Labels.WindowClearButton;
        VerticalBoundLabel.Content = Labels.BoundingBoxVerticalBounds;
        TopBoundLabel.Content = Labels.BoundingBoxTopLevel;
        BottomBoundLabel.Content = Labels.BoundingBoxBottomLevel;
        ClearLevelsButton.Content = Labels.WindowClearButton;
        OkButton.Content = Labels.WindowOKButton;
        CancelButton.Content = Labels.WindowCancelButton;
        Icon = InterfaceUtils.GetWindowIcon();
    }
    private void SetFilledRegion(ModelCollectorSettingsDto existingSettings)
    {
        // With no stored id, the region fields keep the values the view model starts with.
        if (!existingSettings.FillRegionId.HasValue)
            return;

        try
        {
            var doc = _uiApp.ActiveUIDocument?.Document;
            // The saved id may point to an element that no longer exists. GetElement then returns
            // null and the stored id is not applied.
            var region = doc?.GetElement(new ElementId(existingSettings.FillRegionId.Value));
            if (region != null)
            {
                ViewModel.SelectedRegionName = $"ID: {region.Id.IntegerValue}";
                ViewModel.SelectedRegionId = existingSettings.FillRegionId.Value;
            }
        }
        catch
        {
            // ignored
        }

        // Covers both the missing-element path and the exception path: if no positive id was
        // applied, the label shows the not-selected text instead of an id.
        if (ViewModel.SelectedRegionId <= 0)
            ViewModel.SelectedRegionName = Labels.WindowNotSelected;
    }
    private void SetLevels(ModelCollectorSettingsDto existingSettings)
    {
        // A saved id that matches no loaded level falls back to the first list entry, which is the
        // same entry ClearLevels_Click selects. With an empty list, the level is left as it was.
        var bottomLevel = existingSettings.BottomLevelId != null
            ? ViewModel.Levels.FirstOrDefault(l => l.Id == existingSettings.BottomLevelId) : null;

        if (bottomLevel != null)
            ViewModel.BottomLevel = bottomLevel;
        else if (ViewModel.Levels.Count > 0)
            ViewModel.BottomLevel = ViewModel.Levels[0];
        
        var upperLevel = existingSettings.TopLevelId != null
            ? ViewModel.Levels.FirstOrDefault(l => l.Id == existingSettings.TopLevelId) : null;
        
        if (upperLevel != null)
            ViewModel.UpperLevel = upperLevel;
        else if (ViewModel.Levels.Count > 0)
            ViewModel.UpperLevel = ViewModel.Levels[0];
    }
    private void LoadLevels()
    {
        try
        {
            // Levels are sorted by elevation, lowest first.
            var levels = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document)
                .OfClass(typeof(Autodesk.Revit.DB.Level))
                .Cast<Autodesk.Revit.DB.Level>()
                .OrderBy(l => l.Elevation)
                .ToList();
            ViewModel.SetLevels(levels);
        }
        catch (Exception ex)
        {
            // On failure the view model gets no levels, so SetLevels finds nothing to select.
            TaskDialog.Show("Error", $"Failed to load levels: {ex.Message}");
        }
    }
    /// <summary>
    /// Reads the choices back as integer ids. An entry without a Revit level yields null, and a
    /// cleared region yields -1.
    /// </summary>
    public ModelCollectorSettingsDto GetSettings()
    {
        return new ModelCollectorSettingsDto
        {
            TopLevelId = ViewModel.UpperLevel?.Level?.Id.IntegerValue,
            BottomLevelId = ViewModel.BottomLevel?.Level?.Id.IntegerValue,
            FillRegionId = ViewModel.SelectedRegionId
        };
    }

    #region GUI

    private void SelectRegion_Click(object sender, RoutedEventArgs e)
    {
        IsSelectingObject = true;
        Close();
    }
    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        // A picked region needs both level selectors filled.
        if (ViewModel.SelectedRegionId > 0)
        {
            if (ViewModel.UpperLevel == null || ViewModel.BottomLevel == null)
            {
                ViewModel.StatusMessage = "Please select both upper and bottom levels";
                return;
            }
        }
        
        // Equal elevations are rejected too: with both levels at 3000, the check 3000 <= 3000
        // holds and the window stays open.
        if (!ViewModel.UpperLevel.IsNotSelectedOption && !ViewModel.BottomLevel.IsNotSelectedOption
            && ViewModel.UpperLevel.Level.Elevation <= ViewModel.BottomLevel.Level.Elevation)
        {
            ViewModel.StatusMessage = "Upper level must be above bottom level";
            return;
        }
        // Two real levels without a positive region id, such as -1 after Clear, are not accepted.
        if (!ViewModel.UpperLevel.IsNotSelectedOption && !ViewModel.BottomLevel.IsNotSelectedOption 
            && ViewModel.SelectedRegionId <= 0)
        {
            ViewModel.StatusMessage = "Please select a region";
            return;
        }
        
        DialogResult = true;
        Close();
    }
    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
    private void ClearRegion_Click(object sender, RoutedEventArgs e)
    {
        ViewModel.SelectedRegionId = -1;
        ViewModel.SelectedRegionName = Labels.WindowNotSelected;
    }
    private void ClearLevels_Click(object sender, RoutedEventArgs e)
    {
        // Index 0 is the same entry SetLevels falls back to when no saved level matches.
        UpperLevelSelector.SelectedIndex = 0;
        BottomLevelSelector.SelectedIndex = 0;
    }

    #endregion
}
