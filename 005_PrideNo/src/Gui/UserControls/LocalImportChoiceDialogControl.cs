/*
 * Lists every LocalImportAction except None as radio buttons with the first one preselected.
 * ShowAsync hosts a new instance in a ContentDialog on the owner window and returns the chosen
 * action.
 */
using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// The choice of what to import into the local library, shown as a dialog on a window; cancelling
/// gives <see cref="LocalImportAction.None"/>.
/// </summary>
public sealed partial class LocalImportChoiceDialogControl : UserControl
{
    private readonly RadioButtons choices = new();

    public LocalImportChoiceDialogControl()
    {
        foreach (LocalImportAction action in Enum.GetValues<LocalImportAction>())
        {
            if (action != LocalImportAction.None)
            {
                choices.Items.Add(action);
            }
        }
        // Index 0 is the first non-None action, so confirming without touching the list returns
        // it.
        choices.SelectedIndex = 0;
        Content = choices;
    }

    public static async Task<LocalImportAction> ShowAsync(Window owner)
    {
        var control = new LocalImportChoiceDialogControl();
        // A WinUI ContentDialog needs a XamlRoot to show, taken here from the owner window's
        // loaded content.
        var dialog = new ContentDialog
        {
            XamlRoot = owner.Content.XamlRoot,
            Content = control,
            PrimaryButtonText = UiAssets.UI_0053,
            CloseButtonText = UiAssets.UI_0010,
            DefaultButton = ContentDialogButton.Primary
        };
        var result = await dialog.ShowAsync();
        // Any result other than Primary, or no selected action, maps to None.
        return result == ContentDialogResult.Primary && control.choices.SelectedItem is LocalImportAction action
            ? action
            : LocalImportAction.None;
    }
}
