/*
 * Backs a screen-selection view: it builds the option cards, the monitor dropdown entries and the
 * current selections from the display service and user settings, and writes the user's choice back
 * into the settings. The constructor calls Initialize, which fills this state and then subscribes
 * to DisplayUpdated, so every display change rebuilds the lists. Uninitialize removes that
 * subscription; until it runs, the service's event keeps a reference to this instance.
 * SaveDisplayConfigs either switches to an expanded wallpaper across screens and re-caches
 * thumbnails at the combined size, or picks a per-screen or focus arrangement.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Serilog;
using System.Collections.ObjectModel;
using Common.Interface;
using Common.Models;
using WallpaperRender.Interface;
using Common;
using Windows.Graphics;
using Common.Display;
using Common.Consts;
using WallpaperRender.Agent;
using Lang = Common.UI.Lang;

namespace PrideNo.Gui.ViewModels
{
    [ObservableObject]
    public partial class ChooseScreenViewModel
    {
        public ChooseScreenViewModel()
        {
            Initialize();
        }

        /// <summary>
        /// Runs on DisplayUpdated and rebuilds all state. Any exception is logged and swallowed, so
        /// a failed rebuild does not propagate back into the code raising the event.
        /// </summary>
        private void CurrentDisplayEvent(object sender, DisplayChangedArgs c)
        {
            try
            {
                CurrentDisplayInit();

            }
            catch (Exception e)
            {
                Log.Error(e, Lang.ChooseScreenViewModel_CurrentDisplayEvent_CurrentDisplayEvent_failed_to_load);
            }
        }

        public void Initialize()
        {
            // State is built before subscribing, so the first rebuild from an event always starts
            // from filled collections.
            CurrentDisplayInit();
            RegisterService();
        }

        public void Uninitialize()
        {
            UnregisterService();
        }

        private void RegisterService()
        {
            App.GetService<IDisplayService>().DisplayUpdated += CurrentDisplayEvent;
        }

        private void UnregisterService()
        {
            App.GetService<IDisplayService>().DisplayUpdated -= CurrentDisplayEvent;
        }

        /// <summary>
        /// 屏幕初始化
        /// </summary>
        private void CurrentDisplayInit()
        {
            // This flag drives the tip text, the card texts, whether a second card exists and the
            // primary monitor's label suffix.
            IsMultiScreen = App.GetService<IDisplayService>().IsMultiScreen();
            LockscreenTips = this.IsMultiScreen ? Lang.ChooseScreenViewModel_CurrentDisplayInit_LockscreenTips_lock_screen_settings_on_1_screen_multi : Lang.ChooseScreenViewModel_CurrentDisplayInit_LockscreenTips_lock_screen_settings_on_1_screen_single;

            // Each rebuild replaces the collections instead of clearing them, so bindings are
            // notified of the whole new collection.
            Items = new ObservableCollection<ScreenItemViewModel>();
            ScreenItemViewModel displayItemViewModel = new ScreenItemViewModel();
            displayItemViewModel.Text = this.IsMultiScreen ? Lang.ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel_Text_one_screen_multi : Lang.ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel_Text_one_screen_single;
            displayItemViewModel.ScreenImage = Lang.ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel_ScreenImage_lock_screen_settings_choose_screen_image;
            displayItemViewModel.HasSecond = false;
            Items.Add(displayItemViewModel);
            // Card 0 is the single-screen option and card 1, present only with several screens, is
            // the expanded option. These positions match the values 0 and 1 of
            // SelectedDisplayConfig.
            if (this.IsMultiScreen)
            {
                ScreenItemViewModel displayItemViewModel2 = new ScreenItemViewModel();
                displayItemViewModel2.Text = Lang.ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel2_Text_multiple_screens_display_monitor;
                displayItemViewModel2.ScreenImage = Lang.ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel2_ScreenImage_lock_screen_settings_choose_screen_image;
                displayItemViewModel2.HasSecond = true;
                Items.Add(displayItemViewModel2);
            }

            ComboboxItems = new ObservableCollection<string>();
            // Entries are labelled from 1 in monitor order. For example, the monitor at position 0
            // gets the label suffix 1, and if it is primary a parenthesis and a main-screen marker
            // are appended.
            for (int i = 0; i < App.GetService<IDisplayService>().DisplayMonitors.Count; i++)
            {
                if (App.GetService<IDisplayService>().DisplayMonitors[i].IsPrimary)
                {
                    string screenNameType = this.IsMultiScreen ? Lang.ChooseScreenViewModel_CurrentDisplayInit_screenNameType_ScreenItem_8k0r_main : Lang.ChooseScreenViewModel_CurrentDisplayInit_screenNameType_lock_settings_main1;
                    ComboboxItems.Add($"{Lang.ChooseScreenViewModel_CurrentDisplayInit_ComboboxItem_display_monitor}{i + 1}{Lang.SymbolLeftParentheses}{screenNameType}");
                }
                else
                {
                    ComboboxItems.Add($"{Lang.ChooseScreenViewModel_CurrentDisplayInit_ComboboxItem_display_monitor}{i + 1}");
                }
            }

            IDisplayMonitor autoDisplayMonitor = App.GetService<IUserSettingsService>().Settings.SelectedDisplay;
            // Resetting to -1 first makes the next assignment a real change, so a notification is
            // raised even when the index is the same as before.
            SelectedDisplay = -1;
            // Falls back to the primary monitor when the saved one is no longer connected. Index
            // is treated as 1-based, so a monitor with Index 2 selects dropdown entry 1.
            SelectedDisplay = App.GetService<IDisplayService>().DisplayMonitors.Contains(autoDisplayMonitor) ? autoDisplayMonitor.Index - 1 : App.GetService<IDisplayService>().PrimaryDisplayMonitor.Index - 1;

            SelectedDisplayConfig = -1;
            // Expanded mode is shown only when several screens exist. A saved Expand arrangement
            // on a single screen shows option 0.
            if (App.GetService<IUserSettingsService>().Settings.WallpaperArrangement == WallpaperArrangement.Expand
                && this.IsMultiScreen)
            {
                SelectedDisplayConfig = 1;
            }
            else
            {
                SelectedDisplayConfig = 0;
            }
        }

        /// <summary>
        /// Being async void, the method returns to its caller at the first await, before the
        /// remaining steps finish. selectedIndex must be a valid position in DisplayMonitors.
        /// </summary>
        public async void SaveDisplayConfigs(bool displayMutlScreen, int selectedIndex, bool autoSetLockScreen, bool autoSetScreenSaver)
        {
            App.GetService<IUserSettingsService>().Settings.SelectedDisplay = App.GetService<IDisplayService>().DisplayMonitors[selectedIndex] as DisplayMonitor;

            if (displayMutlScreen)
            {
                SystemParametersInfo.SetDesktopWallpaper("");

                // Rendering is stopped before the arrangement changes to Expand.
                await App.GetService<IWallpaperService>().StopCurrentRenderingWallpaperViewer();
                App.GetService<IUserSettingsService>().Settings.WallpaperArrangement = WallpaperArrangement.Expand;

                TimelineEventAgent.OnDisplayConfigChanged();

                int width = App.GetService<IDisplayService>().GetWindowWidth();
                int height = App.GetService<IDisplayService>().GetWindowHeight();

                // The rect starts at the origin and covers the whole window size reported by the
                // display service. Each layout entry's thumbnail is cached at that size, one after
                // another.
                RectInt32 rect = new()
                {
                    X = 0,
                    Y = 0,
                    Width = width,
                    Height = height
                };

                foreach (var fileItem in App.GetService<IUserSettingsService>().WallpaperLayout)
                {
                    await App.GetService<IConfigService>().CacheWallpaperThumbnail(fileItem.ToUnifiedFormat(), rect);
                }

                if (autoSetLockScreen)
                {
                    await App.GetService<ILockscreenService>().RefreshLockscreen(width, height);
                }

                if (autoSetScreenSaver)
                {
                    await App.GetService<IScreenSaverService>().RefreshScreenSaver(width, height);
                }
            }
            else
            {
                // In this branch selectedIndex also picks the arrangement: 1 gives Per, and any
                // other value, such as 0, gives Focus.
                App.GetService<IUserSettingsService>().Settings.WallpaperArrangement = selectedIndex switch
                {
                    1 => WallpaperArrangement.Per,
                    _ => WallpaperArrangement.Focus,
                };
                // Both branches notify the timeline agent only after the arrangement setting has
                // been written.
                TimelineEventAgent.OnDisplayConfigChanged();
            }
        }

        /// <summary>
        /// 展示信息集合
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ScreenItemViewModel> items;

        /// <summary>
        /// 组合框列表
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<string> comboboxItems;

        /// <summary>
        /// 图片集合（文件的路径集合）
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<FileInfoViewModel> fileInfos;

        /// <summary>
        /// 是否多屏幕
        /// </summary>
        [ObservableProperty]
        private bool isMultiScreen;

        /// <summary>
        /// Selected card: 0 for single screen, 1 for expanded; briefly -1 during a rebuild.
        /// </summary>
        [ObservableProperty]
        private int selectedDisplayConfig;

        /// <summary>
        /// Zero-based position in ComboboxItems, derived from the monitor's Index minus one.
        /// </summary>
        [ObservableProperty]
        private int selectedDisplay;

        [ObservableProperty]
        private string lockscreenTips;
    }
}
