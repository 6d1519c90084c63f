/*
 * Bindable folder item whose generated Name and Selected properties raise change notifications.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PrideNo.Gui.Views.Pages.Mine;

[ObservableObject]
public partial class Folder
{
    [ObservableProperty]
    public string _name;

    [ObservableProperty]
    public bool _selected;

    /// <summary>
    /// A plain field, so assigning it raises no change notification.
    /// </summary>
    public Action _action;
}
