/*
 * Drives the environment panel's view model through the real settings file. The test saves
 * whatever environment file exists, writes a Custom selection with its endpoints and then a
 * Preview selection, and builds a fresh EnviromentViewModel after each write. The saved contents
 * are written back in finally so that later tests see the original file.
 */
using System.IO;
using Client.Tests.Common;
using global::Common.App;
using global::Common.Helpers;
using PrideNo.Gui.ViewModels;
using Xunit;

namespace Client.Tests.PrideNoViewModels;

/// <summary>
/// Settings, environment section: the panel lists the backends, shows the chosen one from the
/// settings file, and lets the endpoints be edited only for the custom backend.
/// </summary>
public class EnviromentViewModelTests
{
    [Fact]
    public void Shows_the_chosen_backend_and_is_editable_only_for_custom()
    {
        DirectoryHelper.MakeSureDirectory();
        var path = global::Common.Constants.CommonPaths.EnviromentsPath;
        // Null when no file existed before the test.
        var before = File.Exists(path) ? File.ReadAllText(path) : null;
        try
        {
            EnvironmentFile.Write("{\"SelectedEnv\":\"Custom\",\"CustomLogicApi\":\"https://custom.example/graphql\",\"CustomLogicPush\":\"wss://custom.example/sub\"}");
            var custom = new EnviromentViewModel();

            Assert.Equal(7, custom.ComboboxItems.Count);
            Assert.Equal((int)AppEnvEnum.Custom, custom.SelectedItem);
            Assert.Equal("https://custom.example/graphql", custom.CustomLogicApi);
            Assert.Equal("wss://custom.example/sub", custom.CustomLogicPush);
            Assert.False(custom.IsReadOnly);
            Assert.Equal(global::Common.Constants.WebviewVirtualHost, custom.CustomVirtualHost);

            EnvironmentFile.Write("{\"SelectedEnv\":\"Preview\"}");
            var preview = new EnviromentViewModel();

            Assert.Equal((int)AppEnvEnum.Preview, preview.SelectedItem);
            // For a non-custom backend the API field shows AppEnviroments.LogicApi rather than a
            // custom value, and the fields are read-only.
            Assert.Equal(AppEnviroments.LogicApi, preview.CustomLogicApi);
            Assert.True(preview.IsReadOnly);
        }
        finally
        {
            EnvironmentFile.Write(before);
        }
    }
}
