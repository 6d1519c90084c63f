/*
 * Holds whether the editor entry is visible, reading it from EditorEntryGate at construction and
 * again on each LogicSettingsSyncedEvent delivered through the event bus.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Helpers;
using PrideNo.Services;
using Microsoft.UI.Xaml;
using Serilog;

namespace PrideNo.Gui.ViewModels
{
    [ObservableObject]
    public partial class EditorEntryViewModel
    {
        [ObservableProperty] private Visibility _editorVisibility;

        public EditorEntryViewModel()
        {
            // Sets the backing field directly, so no change notification fires during
            // construction.
            _editorVisibility = EditorEntryGate.GetCurrentVisibility();
            Log.Information("[编辑入口] 初始显隐 → {Vis}", _editorVisibility);
            App.GetService<EventBusService>().Register(this);
        }

        public void OnEvent(Common.UI.Events.LogicSettingsSyncedEvent ev)
        {
            var vis = EditorEntryGate.GetCurrentVisibility();
            Log.Information("[编辑入口] LogicSettingsSyncedEvent → 显隐 {Old} → {New}", EditorVisibility, vis);
            // Assigning through the generated property raises PropertyChanged, so bound UI
            // refreshes.
            EditorVisibility = vis;
        }
    }
}
