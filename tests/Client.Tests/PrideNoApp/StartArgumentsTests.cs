using System.Reflection;
using global::Common.Helpers;
using global::Common.Models;
using Xunit;

namespace Client.Tests.PrideNoApp;

/// <summary>
/// The command-line side of the client's start: Program.DecideRedirection registers the instance key
/// (caa.cup.eH) unless the launch is the boot preload, and a launch that finds the key taken exits
/// after redirecting unless it carries the caa.cup.EC flag; the running instance gets the later
/// launch's argument string (Program.OnActivated → CmdArgs.SplitArgs → App.OnRedirected). The
/// AppInstance calls themselves are Windows-only and not made here.
/// </summary>
public class StartArgumentsTests
{
    private const string Exe = @"C:\Program Files\EvsaRia\PrideNo\PrideNo.exe";

    /// <summary>A hidden argument name of Common's la.pa table (internal); a placeholder without its data.</summary>
    private static string Arg(string accessor)
    {
        return (string)typeof(CmdArgs).Assembly.GetType("la.pa", true)!
            .GetMethod(accessor, BindingFlags.Public | BindingFlags.Static)!.Invoke(null, null);
    }

    [Fact]
    public void Only_the_boot_preload_skips_the_instance_key_and_the_EC_flag_keeps_a_second_launch()
    {
        // Program.Main parses Environment.GetCommandLineArgs(), the program's path first.
        var bootPreload = CmdArgs.Parse([Exe, Arg("cG"), $"{Arg("ce")}=AutoBoot"]);
        var trayPreload = CmdArgs.Parse([Exe, Arg("cG"), $"{Arg("ce")}=Tray"]);
        var plain = CmdArgs.Parse([Exe]);
        var ownUi = CmdArgs.Parse([Exe, caa.cup.EC()]);

        Assert.True(bootPreload.IsPreloadFromBoot());
        // Any other preload registers the key like a plain launch, and App.OnLaunched keeps its window hidden.
        Assert.False(trayPreload.IsPreloadFromBoot());
        Assert.True(trayPreload.IsProload());
        Assert.False(plain.IsPreloadFromBoot() || plain.IsProload());
        // isRedirect = !HasFlag(EC()): only the flagged launch starts its own UI beside the key instance.
        Assert.False(plain.HasFlag(caa.cup.EC()));
        Assert.True(ownUi.HasFlag(caa.cup.EC()));
    }

    [Fact]
    public void A_later_launch_argument_string_reaches_OnRedirected_as_its_deep_link_and_flags()
    {
        const string link = "wallpaperui://detail?id=42&from=share";
        // ILaunchActivatedEventArgs.Arguments: one string, quoted values kept whole.
        var handedOver = $"{Arg("cE")}=\"{link}\" {Arg("cG")}";

        var cmdargs = CmdArgs.Parse(CmdArgs.SplitArgs(handedOver));
        var appargs = AppArgs.FromCmgArgs(cmdargs);

        Assert.False(cmdargs.HasFlag("Restart"));
        Assert.Equal(link, appargs.DeepLink);
        Assert.True(appargs.Preload);
        Assert.False(appargs.Restart);
        // A restart launch makes the running instance exit so the new one takes over.
        Assert.True(CmdArgs.Parse(CmdArgs.SplitArgs($"{link} --Restart")).HasFlag("Restart"));
    }
}
