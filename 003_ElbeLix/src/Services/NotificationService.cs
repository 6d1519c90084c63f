/*
 * Shows desktop toast notifications for app and plugin upgrades, upgrade failures, engine-player
 * failures and login prompts, and passes toast clicks on to subscribers. Every Send method builds
 * its text from Translation strings and hands it to one shared SystemNotificationBuilder. In each
 * interactive toast, the launch string and its single button's action string are the same. A click
 * arrives through the builder's ToastActivated event at OnNotificationActivated, which logs it and
 * raises NotificationActivated.
 */
using Common.Models;
using Common.Services;
using ElbeLix.Cloud;
using ElbeLix.Utils;
using Serilog;
using System;

namespace ElbeLix.Services
{
    public class NotificationService
    {
		private SystemNotificationBuilder _systemNotificationBuilder;

		public event EventHandler<string> NotificationActivated;

		public NotificationService()
        {
			Initialize();
        }

		/// <summary>
		/// Called again, this creates a new builder and subscribes to it, while the previous
		/// builder keeps its own handler attached.
		/// </summary>
		public void Initialize()
		{
			_systemNotificationBuilder = new(Constant.AppId, Constant.AppName);
			_systemNotificationBuilder.ToastActivated += OnNotificationActivated;
		}

		public void SendUpgradeNotification(CheckUpgradeResp upgrade)
		{
			string launchUrl = Translation.调起主程序从设置升级界面观看升级日志;
			var buttons = new[]
			{
				new NotificationAction(Translation.立即升级, launchUrl, Translation.关闭按钮)
			};
			_systemNotificationBuilder.ShowInteractiveNotification(Translation.软件升级_ + upgrade.VersionName + Translation._可升级, upgrade.Tips, launchUrl, buttons);
		}

		public void SendUpgradeFailedNotification(string text)
		{
			string launchUrl = Translation.调起主程序查看异常日志;
			var buttons = new[]
			{
				new NotificationAction(Translation.打开异常日志, launchUrl, Translation.关闭按钮)
			};
			_systemNotificationBuilder.ShowInteractiveNotification(Translation.软件升级遇到问题, text, launchUrl, buttons);
		}

		public void SendUpgradeSuccessNotification(string versionName)
		{
			_systemNotificationBuilder.ShowSimpleNotification(Translation.软件升级已完成, Translation.当期版本为 + versionName);
		}


		public void SendPluginUpgradeNotification(PluginUpgradeInformation info)
		{
			// The plugin name is appended to the launch string, so whoever handles activation can
			// tell which plugin to upgrade.
			string launchUrl = Translation.调起主程序升级插件 + info.PluginInfo.PluginName;
			var buttons = new[]
			{
				new NotificationAction(Translation.升级插件, launchUrl, Translation.关闭按钮)
			};
			// The version in the title comes from PluginInfo.LatestVersion(), and the body is
			// info.VersionDescription.
			_systemNotificationBuilder.ShowInteractiveNotification(info.PluginInfo.PluginDisplayName + Translation.软件升级_ + info.PluginInfo.LatestVersion().VersionInfo.VersionName + Translation._可升级, info.VersionDescription, launchUrl, buttons);
		}

		public void SendPluginUpgradeFailedNotification(PluginUpgradeInformation info)
		{
			string launchUrl = Translation.调起主程序查看异常日志;
			var buttons = new[]
			{
				new NotificationAction(Translation.查看进度, launchUrl, Translation.关闭按钮)
			};
			_systemNotificationBuilder.ShowInteractiveNotification(info.PluginInfo.PluginDisplayName + Translation.软件升级遇到问题, info.ErrorMsg, launchUrl, buttons);
		}

		private void OnNotificationActivated(string args)
		{
			// The activation arguments fill the log template's placeholder before subscribers see
			// them.
			Log.Information(Translation.点击软件升级通知回包, args);
			NotificationActivated?.Invoke(this, args);
		}

		public void SendEnginePlayerFailedNotification(EnginePlayerUpgradeInformation info)
		{
			string launchUrl = Translation.调起主程序查看引擎升级;
			var buttons = new[]
			{
				new NotificationAction(Translation.查看引擎升级进度, launchUrl, Translation.关闭按钮)
			};
			_systemNotificationBuilder.ShowInteractiveNotification(Translation.引擎升级遇到问题, Translation.启动软件即可重新检测并升级, launchUrl, buttons);
		}

        public void SendUnauthorizedNotification()
        {
			string launchUrl = Translation.启动更新制作工具以登录账号和导入资源;
			var buttons = new[]
			{
				new NotificationAction(Translation.现在登录, launchUrl, Translation.关闭按钮)
			};
			_systemNotificationBuilder.ShowInteractiveNotification(Translation.登录提示, Translation.即将加载的动态壁纸为默认演示内容, launchUrl, buttons);
		}
    }
}
