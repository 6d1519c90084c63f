/*
 * Checks that the settings and screen-choice view models write what they change into the user
 * settings file. Each test sets up the file or the container's settings first, then reads the file
 * back through a new UserSettingsService to see only what was saved. The push-switch test has the
 * local server echo the switch only when the PUT body turns it on, and polls the user info until
 * it agrees. Screen choice works on the container's settings service and its single display.
 */
using global::Common.Consts;
using global::Common.Display;
using global::Common.Interface;
using WallpaperRender.Models;
using global::PrideNo.Gui.ViewModels;
using WallpaperRender.Interface;
using WallpaperRender.Services;
using Xunit;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNoViewModels;

/// <summary>
/// Settings: the settings page writes each change to the user settings file the wallpaper process
/// reads; the screen choice lists the displays (one here, a stand-in) and saves the chosen one there.
/// </summary>
public class SettingsTests
{
    /// <summary>The display the container's display service (a stand-in here) reports as primary.</summary>
    private static DisplayMonitor Primary => (DisplayMonitor)UiApp.GetService<IDisplayService>().PrimaryDisplayMonitor;

    [Fact]
    public void A_changed_setting_is_written_to_the_settings_file()
    {
        // The file gets a display and a known save folder before the page is built, so the page
        // starts from them.
        var store = new UserSettingsService();
        store.Settings.SelectedDisplay = Primary;
        store.Settings.SaveDir = "/tmp/wallpapers-before";
        store.Save<ISettingsModel>();
        var page = new AppSettingsViewModel(store);
        Assert.Equal("/tmp/wallpapers-before", page.SaveDir);

        // Flipping whatever value is stored keeps the check valid whichever way the file started.
        page.AutoUpgrade = !page.AutoUpgrade;
        page.AppFocusPause = AppRulesEnum.MediumScreenPause;
        page.SaveDir = "/tmp/wallpapers-after";

        // A new service rereads the file, so these checks see only what the setters saved; the
        // earlier folder is expected first in SaveDirHistory.
        var reread = new UserSettingsService().Settings;
        Assert.Equal(page.AutoUpgrade, reread.AutoUpgrade);
        Assert.Equal(AppRulesEnum.MediumScreenPause, reread.AppFocusPause);
        Assert.Equal("/tmp/wallpapers-after", reread.SaveDir);
        Assert.Equal("/tmp/wallpapers-before", reread.SaveDirHistory[0]);
    }

    [Fact]
    public async Task A_push_switch_is_sent_to_the_server_and_kept_as_it_answers()
    {
        // The answer turns push on only when the body asks for it, so the provider becoming true
        // shows the request carried the switch.
        Answers.Set(("/UpdateVisitorSetting", request =>
        {
            var body = new StreamReader(request.InputStream).ReadToEnd();
            return (200, body.Contains("\"enableWallpaperPush\":true") ? """{"enable_wallpaper_push":true}""" : "{}");
        }));
        var info = UiApp.GetService<global::Common.Interface.IUserInfoReader, global::PrideNo.Services.UserInfoProvider>();
        // Push starts off, so the wait below can end only through this page's change.
        info.UpdateVisitorSettingBatch(false, false);
        var store = new UserSettingsService();
        store.Settings.SelectedDisplay = Primary;
        var page = new AppSettingsViewModel(store);

        page.EnableWallpaperPush = true;

        // The update finishes in the background, so the provider is polled up to 100 times at 50
        // ms, about five seconds.
        for (var i = 0; i < 100 && !info.EnableWallpaperPush(); i++) await Task.Delay(50);
        Assert.True(info.EnableWallpaperPush());
        Assert.StartsWith("PUT ", Assert.Single(Answers.To("/UpdateVisitorSetting")));
    }

    [Fact]
    public void Screen_choice_lists_the_one_display_and_stores_the_choice()
    {
        var store = UiApp.GetService<IUserSettingsService>();
        var settings = store.Settings;
        // No display chosen and an Expand arrangement, so the checks below show what the screen
        // choice itself sets.
        settings.SelectedDisplay = null;
        settings.WallpaperArrangement = WallpaperArrangement.Expand;
        store.Save<ISettingsModel>();
        var choice = new ChooseScreenViewModel();

        Assert.False(choice.IsMultiScreen);
        Assert.Single(choice.Items);
        Assert.Single(choice.ComboboxItems);
        // SelectedDisplay is a list position one below the display's Index; a primary display with
        // Index 1 gives 0.
        Assert.Equal(Primary.Index - 1, choice.SelectedDisplay);
        Assert.Equal(0, choice.SelectedDisplayConfig);

        choice.SaveDisplayConfigs(false, 0, false, false);

        // The container's settings object itself is updated: the same display instance, with the
        // arrangement now Focus.
        Assert.Same(Primary, settings.SelectedDisplay);
        Assert.Equal(WallpaperArrangement.Focus, settings.WallpaperArrangement);
        // Saved, as the wallpaper process reads its settings when told they changed.
        var saved = new UserSettingsService().Settings;
        // The reread settings hold a different display object, so only the device names are
        // compared.
        Assert.Equal(Primary.DeviceName, saved.SelectedDisplay?.DeviceName);
        Assert.Equal(WallpaperArrangement.Focus, saved.WallpaperArrangement);
        choice.Uninitialize();
    }
}
