/*
 * Stores local wallpaper records and business settings in a SQLite file named data.db under the
 * root write location. Every public method follows the same order: Init opens the shared async
 * connection if it is not open yet, CheckTableCreatedAsync creates the tables, and then the query
 * or write runs. All callers share one connection field.
 */
#region
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Helpers;
using PrideNo.Models;
using SQLite;
using System.Linq;
using Common.Extensions;
#endregion

namespace PrideNo.Services;

public class DatabaseService
{
    #region 配置

    /// <summary>
    /// 数据库文件路径
    /// </summary>
    static readonly string databasePath = Path.Combine(DirectoryHelper.WriteLocation(Common.Helpers.WriteLocationType.Root), "data.db");

    /// <summary>
    /// 数据库公共配置
    /// </summary>
    static readonly SQLiteConnectionString databaseConnectionString = new SQLiteConnectionString(databasePath, false);

    /// <summary>
    /// 数据库异步连接
    /// </summary>
    SQLiteAsyncConnection? db;

    /// <summary>
    /// 表名:本地壁纸
    /// </summary>
    const string tableName1 = "LOCAL_WALLPAPER";

    /// <summary>
    /// 表名:业务配置
    /// </summary>
    const string tableName2 = "LOGIC_CONFIG";

    /// <summary>
    /// 表否已被创建
    /// </summary>
    bool hasTabled;

    #endregion
     #region 初始化

    /// <summary>
    /// 构造函数:数据库服务
    /// </summary>
    public DatabaseService()
    {
    }

    /// <summary>
    /// 初始化数据库连接
    /// </summary>
    void Init()
    {
        // The connection is created on the first call only; later calls reuse the same instance,
        // so every method that follows can rely on db being non-null.
        db ??= new SQLiteAsyncConnection(databaseConnectionString);
    }

    /// <summary>
    /// 检查并创建数据表
    /// </summary>
    async Task CheckTableCreatedAsync()
    {
        if (!hasTabled)
        {
            // CreateTableAsync builds the table from the model type's mapping when it does not
            // exist yet, so the insert and query calls that follow find their table.
            await db!.CreateTableAsync<LocalWallpaperInfo>();
            await db!.CreateTableAsync<LogicSettingInfo>();
        }
    }

    #endregion
     #region 本地壁纸数据库操作

    /// <summary>
    /// 插入或更新本地壁纸数据库[若Id存在则更新，否则插入]
    /// </summary>
    public async Task InsertOrUpdateLocalWallpaper(LocalWallpaperInfo item)
    {
        Init();
        await CheckTableCreatedAsync();
        // A row with the same primary key is replaced as a whole, otherwise a new row is added.
        await db!.InsertOrReplaceAsync(item);
    }

    /// <summary>
    /// 查询全部本地壁纸数据库[UserId为空或者与userId相同,按CreateTime降序]
    /// </summary>
    public async Task<List<LocalWallpaperInfo>> QueryAllLocalWallpapers(string userId)
    {
        Init();
        await CheckTableCreatedAsync();
        // Rows with an empty UserId count as shared. For userId "a", the result holds rows owned
        // by "a" plus the shared rows, newest CreateTime first.
        return await db!.Table<LocalWallpaperInfo>().Where(i => i.UserId == userId || i.UserId.IsNullOrEmpty()).OrderByDescending(i => i.CreateTime)
            .ToListAsync();
    }

    /// <summary>
    /// 删除本地壁纸数据库
    /// </summary>
    public async Task DeleteLocalWallpaper(LocalWallpaperInfo item)
    {
        Init();
        await CheckTableCreatedAsync();
        await db!.DeleteAsync(item);
    }

    /// <summary>
    /// 删除本地壁纸数据库[通过id]
    /// </summary>
    public async Task DeleteLocalWallpaper(string id)
    {
        Init();
        await CheckTableCreatedAsync();
        // Deletes by primary key value without loading the row first.
        await db!.DeleteAsync<LocalWallpaperInfo>(id);
    }
    

    #endregion 本地壁纸数据库操作
        
   
   
    #region 业务配置数据库操作

    /// <summary>
    /// 查询全部业务配置
    /// </summary>
    public async Task<List<LogicSettingInfo>> QueryLogicSettings()
    {
        Init();
        await CheckTableCreatedAsync();
        return await db!.Table<LogicSettingInfo>()
            .OrderByDescending(i => i.UpdateTime)
            .ToListAsync();
    }

    /// <summary>
    /// 查询全部业务配置
    /// </summary>
    public async Task<List<LogicSettingInfo>> QueryLogicSettings(string[] groups)
    {
        Init();
        await CheckTableCreatedAsync();
        // The set is used only for membership. Settings whose Group is not among the given groups
        // are left out, and duplicate group names have no effect.
        var groupSet=new HashSet<string>(groups);
        return await db!.Table<LogicSettingInfo>()
            .Where(i=> groupSet.Contains(i.Group))
            .OrderByDescending(i => i.UpdateTime)
            .ToListAsync();
    }

    /// <summary>
    /// 批量插入逻辑设置到数据库
    /// </summary>
    public async Task InsertLogicSettings(List<LogicSettingInfo> list)
    {
        Init();
        await CheckTableCreatedAsync();
        foreach (var item in list)
        {

            // Each item is written in its own awaited call with no surrounding transaction, so if
            // a later insert fails, the earlier ones stay written.
            await db!.InsertAsync(item);
        }
    }
    /// <summary>
    /// 批量更新逻辑设置到数据库
    /// </summary>
    public async Task UpdateLogicSettings(List<LogicSettingInfo> list)
    {
        Init();
        await CheckTableCreatedAsync();
        foreach (var item in list)
        {

            // Rows are matched by primary key. Items without a matching row change nothing.
            await db!.UpdateAsync(item);
        }
    }

    /// <summary>
    /// 批量删除逻辑设置从数据库
    /// </summary>
    public async Task DeleteLogicSettings(System.Collections.Generic.List<PrideNo.Models.LogicSettingInfo> list)
    {
        Init();
        await CheckTableCreatedAsync();
        foreach (var item in list)
        {

            // Items are removed one at a time, in list order.
            await db!.DeleteAsync(item);
        }
    }

    #endregion
}
