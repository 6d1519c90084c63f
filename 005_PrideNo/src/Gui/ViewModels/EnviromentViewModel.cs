/*
 * Loads the environment settings from AppEnviroments into bindable state when constructed. The
 * constructor fills the combo box with the environment names, selects the current index, and
 * copies the logic API, push value and virtual host. Each [ObservableProperty] field becomes a
 * generated property that raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Common.App;
using System.Collections.ObjectModel;
using static Common.Utils.RuntimeUtils;
using Common;

namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class EnviromentViewModel
{
    /// <summary>
    /// 虚拟主机是否只读（生产环境）
    /// </summary>
    public bool IsVirtualHostReadOnly => Common.Utils.RuntimeUtils.IsProduction();

    /// <summary>
    /// 初始化构造体
    /// </summary>
    public EnviromentViewModel()
    {
        //绑定combox
        this.ComboboxItems = new ObservableCollection<string>();
        foreach (var item in Common.App.AppEnviroments.EnvParams)
        {
            // Names are added in EnvParams order, so each combo position matches its index in that
            // list.
            this.ComboboxItems.Add(item.EnvName);
        }

        //绑定当前选中环境
        this.SelectedItem = Common.App.AppEnviroments.CurrentIndex;
        this.CustomLogicApi = Common.App.AppEnviroments.LogicApi;
        this.CustomLogicPush = Common.App.AppEnviroments.LogicPush;
        // Editing is allowed only when the current index is 6; every other index makes the fields
        // read-only.
        this.IsReadOnly = !(Common.App.AppEnviroments.CurrentIndex == 6);
        // A null, empty or whitespace-only custom host falls back to Constants.WebviewVirtualHost.
        this.CustomVirtualHost = string.IsNullOrWhiteSpace(Common.App.AppEnviroments.CustomVirtualHost) ? Constants.WebviewVirtualHost : Common.App.AppEnviroments.CustomVirtualHost;
    }

    #region 绑定属性
    [ObservableProperty]
    private ObservableCollection<string> comboboxItems;

    /// <summary>
    /// This holds a combo position (an index), not an environment name.
    /// </summary>
    [ObservableProperty]
    private int selectedItem;

    [ObservableProperty]
    private string customLogicApi;

    [ObservableProperty]
    private string customLogicPush;

    [ObservableProperty]
    private bool isReadOnly;

    [ObservableProperty]
    private string customVirtualHost;
    #endregion

}
