/*
 * Edits the list of model elements stored in the document's selected-elements settings. Init fills
 * the list from the saved entries and shows the window modally. Add hides the window while the
 * user picks elements in the host model or a linked one, Remove drops ticked entries, and OK
 * replaces the saved set with the list and saves it. Entries are keyed by element unique id
 * throughout, which keeps both the list and the saved set free of duplicates.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ZalroZa.Building;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Settings;

namespace ZalroZa.Interface.Forms;

public partial class SelectedElementsPanel
{
    public static void OpenSelectedElementsPanel(UIDocument document)
    {
        var panel = new SelectedElementsPanel(document);
        panel.Init();
    }

    private UIDocument _Document;
    ObservableCollection<ElementListObject> ElementsCollection = new();
    private CloudDocument _CloudDocument;
    private SelectedElementsModel _SavedSettings;

    private SelectedElementsPanel(UIDocument document)
    {
        InitializeComponent();
        _Document = document;
        Icon = InterfaceUtils.GetWindowIcon();
    }

    private void Init()
    {
        _CloudDocument = new CloudDocument(_Document.Document);
        _SavedSettings = new SelectedElementsModel(_Document.Document);

        foreach (var tmp in _SavedSettings.SelectedElements)
        {
            var elementData = new ElementListObject();
            // Saved entries show name, id and the owning document's title. Entries added later in
            // this session show only name and id.
            elementData.Name = tmp.Value.Name + " [" + tmp.Value.Id + "], " + tmp.Value.Document.Title;
            elementData.UniqueId = tmp.Key;
            ElementsCollection.Add(elementData);
        }

        ElementsList.ItemsSource = ElementsCollection;

        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        var unused = new WindowInteropHelper(this).Owner = RuntimeSettings.Current.WindowHandle.Handle;
        
        ShowDialog();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        // The saved set is cleared first, so entries removed from the list are also dropped from
        // the settings.
        _SavedSettings.SelectedElements.Clear();

        if (ElementsCollection.Count == 0)
        {
            // An empty list only triggers a message; the empty set is still saved.
            MessageBox.Show("No elements added.");
        }

        foreach (var tmp in ElementsCollection)
        {
            // Each element is looked up again by unique id through the cloud document before it is
            // stored.
            _SavedSettings.SelectedElements.Add(tmp.UniqueId, _CloudDocument.GetElement(tmp.UniqueId).Element);
        }
        
        _SavedSettings.Save();
        Close();
    }

    private void AllButton_Click(object sender, RoutedEventArgs e)
    {
        foreach (ElementListObject box in ElementsCollection)
        {
            box.Selected = true;
        }
    }

    private void NothingButton_Click(object sender, RoutedEventArgs e)
    {
        foreach (ElementListObject box in ElementsCollection)
        {
            box.Selected = false;
        }
    }

    private void AddButton_Click(object sender, RoutedEventArgs e)
    {
        // The window is hidden so the user can pick elements in the Revit view.
        Hide();
        AddElements();
        Show();
    }

    private void AddElements()
    {
        Dictionary<string, Element> linkedElements = new Dictionary<string, Element>();
        ObjectType objectType = ObjectType.Nothing;

        TaskDialog dialog = new TaskDialog("Selection type");
        dialog.MainContent = "Select from linked project: ";
        dialog.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No;

        TaskDialogResult result = dialog.Show();
        // Yes picks in linked models and No picks in the host model. Closing the dialog any other
        // way leaves Nothing, and the add stops.
        if (result == TaskDialogResult.Yes)
        {
            objectType = ObjectType.LinkedElement;
        }
        else if (result == TaskDialogResult.No)
        {
            objectType = ObjectType.Element;
        }

        if (objectType == ObjectType.Nothing)
            return;

        List<Reference> elementReferences;
        try
        {
            elementReferences = _Document.Selection.PickObjects(objectType).ToList();
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
            return;
        }
        foreach (Reference tmp in elementReferences)
        {
            int elementId;
            // For a pick inside a link, LinkedElementId names the element in the linked file. For
            // host picks it is invalid, so ElementId is used instead.
            if (tmp.LinkedElementId != ElementId.InvalidElementId)
                elementId = tmp.LinkedElementId.IntegerValue;
            else
                elementId = tmp.ElementId.IntegerValue;

            CloudElement element = _CloudDocument.GetElement(elementId);

            // Picking the same element twice in one pass adds it only once.
            if (!linkedElements.ContainsKey(element.Element.UniqueId))
                linkedElements.Add(element.Element.UniqueId, element.Element);
        }

        foreach (KeyValuePair<string, Element> tmp in linkedElements)
        {
            var elementData = new ElementListObject();
            elementData.Name = tmp.Value.Name + " [" + tmp.Value.Id + "]";
            elementData.UniqueId = tmp.Key;

            // Entries whose unique id already appears in the list are skipped.
            if (ElementsCollection.All(x => x.UniqueId != elementData.UniqueId))
                ElementsCollection.Add(elementData);
        }
    }

    private void RemoveButton_Click(object sender, RoutedEventArgs e)
    {
        // Ticked entries are collected first because removing from an ObservableCollection while
        // enumerating it throws.
        List<ElementListObject> toDelete = new();

        foreach (ElementListObject tmp in ElementsCollection)
        {
            if (tmp.Selected)
                toDelete.Add(tmp);
        }

        foreach (ElementListObject tmp in toDelete)
        {
            ElementsCollection.Remove(tmp);
        }
    }
}
