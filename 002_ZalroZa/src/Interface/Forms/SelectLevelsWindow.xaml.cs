/*
 * Modal checklist of levels. The caller supplies the items and the user ticks them; after OK,
 * SelectedLevels returns the Revit levels of the ticked items in the order of Items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ZalroZa.CloudService.EventsHandlers;
using Button = System.Windows.Controls.Button;

namespace ZalroZa.Interface.Forms;

public partial class SelectLevelsWindow : Window
{
    public IReadOnlyList<LevelItem> Items { get; }
    public List<Autodesk.Revit.DB.Level> SelectedLevels =>
        Items.Where(i => i.IsChecked).Select(i => i.Level).ToList();

    public SelectLevelsWindow(IReadOnlyList<LevelItem> items)
    {
        InitializeComponent();
        Icon = InterfaceUtils.GetWindowIcon();
        Items = items;
        ItemsHost.ItemsSource = Items;
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }
}
