using CommunityToolkit.Mvvm.ComponentModel;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Services;
namespace PrideNo.Gui.ViewModels
{
    [ObservableObject]
    public partial class MainUpgradeViewModel
    {
        /// <summary>
        /// 静默更新信息显示
        /// </summary>
        [ObservableProperty]
        private UpgradeInformation? _silentVersionInfo;

        /// <summary>
        /// 正式版更新信息显示
        /// </summary>
        [ObservableProperty]
        private UpgradeInformation? _versionInfo;
        /// <summary>
        /// 升级提示
        /// </summary>
        [ObservableProperty]
        private string _upgradeTips;

        /// <summary>
        /// 正式版本更新包已为下载/更新
        /// </summary>
        [ObservableProperty]
        private bool _upgradeReady;

        /// <summary>
        /// 正式版本更新
        /// </summary>
        [ObservableProperty]
        private bool _isNormalUpgrade;

        /// <summary>
        /// 插件版本更新包已为下载/更新
        /// </summary>
        [ObservableProperty]
        private bool _pluginUpgradeReady;

        /// <summary>
        /// 插件版本信息
        /// </summary>
        [ObservableProperty]
        private PluginUpgradeInformation? _pluginVersionInfo;

        /// <summary>
        /// 插件升级提示
        /// </summary>
        [ObservableProperty]
        private string _pluginUpgradeTips;
    }
}
