/*
 * Collects recent log files into a ZIP, uploads it and reports the resulting address to the engine
 * service, subject to a shared limit of three uploads per rolling hour. Each upload path first
 * picks files from the log directory whose life overlaps the requested time window, then copies
 * them into a temporary folder. That folder is zipped and deleted, and the ZIP is deleted after
 * the upload, whatever the result. The upload token comes from the caller, from a user-bound token
 * request or from an anonymous one, and the report includes the user ID only when one is given.
 */
using System.IO.Compression;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Net;
using Common.Utils;
using ElbeLix.Net;
using Serilog;

namespace ElbeLix.Services;

public class TraceReportService
{
    private const int MaxUploadQuotaPerHour = 3;
    private const string ObjectPrefix  = "https://files.example/file/new/";
    private readonly SemaphoreSlim _tuiSemaphore = new(1, 1);
    /// <summary>
    /// Enqueue times of calls that passed the quota check, oldest first, shared by all callers and
    /// guarded by _syncLock.
    /// </summary>
    private readonly Queue<DateTime> _uploadTimestamps = new();
    private readonly object         _syncLock = new();

    /// <summary>
    /// 检查是否允许上传（滚动窗口限流）
    /// </summary>
    /// <returns>true = 允许上传，false = 已超限</returns>
    private bool CanUpload()
    {
        var now = DateTime.UtcNow;
        // Example: with earlier passes at 09:10, 09:40 and 10:05 and now 10:20, the window starts
        // at 09:20, so 09:10 is dropped and the count of 2 allows this call, which then enqueues
        // 10:20. A call at 10:25 finds 3 entries in the window and is refused.
        var windowStart = now.AddHours(-1);

        // Pruning, counting and enqueueing happen under one lock, so two concurrent callers cannot
        // both take the last free slot.
        lock (_syncLock)
        {
            // 清理已过期的时间戳（超过 1 小时的）
            while (_uploadTimestamps.Count > 0 && _uploadTimestamps.Peek() < windowStart)
            {
                _uploadTimestamps.Dequeue();
            }

            if (_uploadTimestamps.Count >= MaxUploadQuotaPerHour)
            {
                Log.Warning("日志上传已达上限：过去 1 小时内已上传 {MaxUploadQuotaPerHour} 次，请稍后再试",
                    MaxUploadQuotaPerHour);
                return false;
            }

            // 记录本次上传时间
            _uploadTimestamps.Enqueue(now);
            return true;
        }
    }
    
    /// <summary>
    /// 安全地删除文件
    /// </summary>
    /// <param name="filePath">文件路径</param>
    private static void SafeDeleteFile(string filePath)
    {
        try
        {
            if (!File.Exists(filePath))
            {
                Log.Warning("清理文件时发现文件不存在：" + filePath);
                return;
            }

            File.Delete(filePath);
            // The second existence check separates a delete that returned without effect from a
            // confirmed removal; all exceptions are logged and swallowed, so callers never see
            // cleanup errors.
            if (!File.Exists(filePath))
            {
                Log.Information("清理临时文件成功：" + filePath);
            }
            else
            {
                Log.Error("清理临时文件失败：" + filePath);
            }
        }
        catch (UnauthorizedAccessException)
        {
            Log.Error("临时文件清理失败：没有权限 " + filePath);
        }
        catch (IOException ex)
        {
            Log.Error("临时文件清理失败：文件被占用 " + filePath + "，" + ex.Message);
        }
        catch (Exception ex)
        {
            Log.Error("临时文件清理失败：" + ex.Message);
        }
    }
    
    private static void SafeDeleteDirectory(string dirPath)
    {
        try
        {
            if (!Directory.Exists(dirPath))
            {
                Log.Warning("清理目录时发现目录不存在：" + dirPath);
                return;
            }

            // Deletes recursively, so any files still in the temporary folder are removed with it.
            Directory.Delete(dirPath, true);
            if (!Directory.Exists(dirPath))
            {
                Log.Information("清理临时目录成功：" + dirPath);
            }
            else
            {
                Log.Error("清理临时目录失败：" + dirPath);
            }
        }
        catch (UnauthorizedAccessException)
        {
            Log.Error("临时目录清理失败：没有权限 " + dirPath);
        }
        catch (IOException ex)
        {
            Log.Error("临时目录清理失败：目录被占用 " + dirPath + "，" + ex.Message);
        }
        catch (Exception ex)
        {
            Log.Error("临时目录清理失败：" + ex.Message);
        }
    }

    private static void CopyIfExist(string source, string destination)
    {
        try
        {
            if (!File.Exists(source))
            {
                return;
            }

            var t = Path.GetDirectoryName(destination);
            // The destination folder is created only when the first existing source is copied, so
            // if no source exists the folder never appears and zipping is skipped.
            if (!Directory.Exists(t))
            {
                Directory.CreateDirectory(t);
            }

            // Overwrites any file of the same name; failures are logged per file, and the
            // remaining files are still copied.
            File.Copy(source, destination, true);
        }
        catch (Exception ex)
        {
            Log.Error("复制日志文件失败：" + ex.Message);
        }
    }

    private static void CreateZipByDir(string sDir, string sZipPath)
    {
        try
        {
            if (!Directory.Exists(sDir))
            {
                return;
            }

            // Throws if the ZIP path already exists; the error is logged, and the folder is still
            // removed below.
            ZipFile.CreateFromDirectory(sDir, sZipPath);
            Log.Information("压缩日志目录成功：" + sDir + " -> " + sZipPath);
        }
        catch (Exception ex)
        {
            Log.Error("压缩日志目录失败：" + ex.Message);
            sZipPath = null;
        }

        // Runs whether or not zipping succeeded, so the copied files never outlive this call.
        SafeDeleteDirectory(sDir);
    }

    private FileInfo FillDirAndZip(List<FileInfo> files)
    {
        // The folder name carries a timestamp in seconds, and the folder sits inside the log
        // directory.
        string tempLogDir = "tempLogs-" + TimeUtils.TimeStampInS();
        string tempLogDirPath = Path.Combine(LogHelper.GetLogDir(), tempLogDir.ToString());

        FileInfo? targetFile = null;

        foreach (FileInfo file in files)
        {
            // Files are copied flat by name, so two sources with the same name leave only the last
            // copy in the ZIP.
            string newPath = Path.Combine(tempLogDirPath, file.Name);
            CopyIfExist(file.FullName, newPath);
        }

        // If zipping fails or produces nothing, null is returned and nothing is uploaded or
        // deleted.
        var zipPath = tempLogDirPath + ".zip";
        CreateZipByDir(tempLogDirPath, zipPath);
        // The file's existence, not the outcome of CreateZipByDir, decides whether a ZIP is
        // returned.
        if (File.Exists(zipPath))
        {
            targetFile = new FileInfo(zipPath);
        }

        return targetFile;
    }

    /// <summary>
    /// 上传用户日志文件（使用指定的上传token，支持指定服务器地址）
    /// </summary>
    /// <param name="userId">用户ID</param>
    /// <param name="startTime">开始时间</param>
    /// <param name="endTime">结束时间</param>
    /// <param name="token">上传token</param>
    /// <param name="uploadUrl">上传服务器地址（可选，如果提供则使用指定服务器，否则使用默认服务器）</param>
    /// <returns>返回日志URL</returns>
    public async Task<string> UploadUserLogsAsync(string userId, DateTime startTime, DateTime endTime, string token, string uploadUrl)
    {
        // The caller supplies the token, so no token request is made; this path does not take
        // _tuiSemaphore.
        if (!CanUpload())
        {
            return null;
        }

        Log.Information("CurrentPhase$.UploadLogs：{StartTime} ~ {EndTime}", startTime, endTime);
        List<FileInfo>? files = Directory.GetFiles(LogHelper.GetLogDir())
            .Select(path => new FileInfo(path))
            .OrderBy(item => item.LastWriteTime)
            .Where(item => SafeFileAccess(item, startTime, endTime))
            .ToList();
        if (files.IsNullOrEmpty())
        {
            return null;
        }

        FileInfo? targetFile = FillDirAndZip(files);

        if (targetFile == null)
        {
            Log.Error("开始上传目标日志文件不存在！");
            return null;
        }

        if (!File.Exists(targetFile.FullName))
        {
            return null;
        }

        Log.Information("开始上传文件：{FilePath}", targetFile.FullName);

        // 确定使用哪个服务器：如果提供了自定义服务器则使用，否则使用默认服务器
        var targetServer = uploadUrl.IsNullOrEmpty() ? ObjectPrefix : uploadUrl;

        string uploadRes = await App.GetService<DefaultUploadService>().UploadFile(targetServer,
            token, targetFile.FullName);

        // The ZIP is deleted before the result is checked, so a failed upload leaves no local
        // archive to retry with.
        SafeDeleteFile(targetFile.FullName);
        Log.Information("完成UploadLogs：{Result}", uploadRes);
        // Only a non-empty upload result is reported to the engine, together with the user, the
        // window and the ZIP's name.
        if (!uploadRes.IsNullOrEmpty())
        {
            await App.GetService<EngineClient>().UploadedLog(userId, startTime, endTime, uploadRes,
                targetFile.Name);
        }

        return uploadRes;
    }

    /// <summary>
    ///     上传用户单独指定时间段的日志
    /// </summary>
    public async Task<string> UploadUserLogsAsync(string userId, DateTime startTime, DateTime endTime)
    {
        if (!CanUpload())
        {
            return null;
        }

        // Without a user, the call is delegated to UploadLogsAsync, which does no quota check of
        // its own, so this call still uses exactly one slot.
        if (userId.IsNullOrEmpty())
        {
            Log.Information("未指定用户，按默认方式上传日志");
            return await UploadLogsAsync(startTime, endTime);
        }

        FileInfo? targetFile = null;

        // The semaphore lets only one caller collect and zip files at a time; it is released
        // before the token request and upload, so those can overlap.
        await _tuiSemaphore.WaitAsync();

        try
        {
            Log.Information("CurrentPhase$.UploadLogs：{StartTime} ~ {EndTime}", startTime, endTime);
            List<FileInfo>? files = Directory.GetFiles(LogHelper.GetLogDir())
                .Select(path => new FileInfo(path))
                .OrderBy(item => item.LastWriteTime)
                .Where(item => SafeFileAccess(item, startTime, endTime))
                .ToList();
            if (files.IsNullOrEmpty())
            {
                // This early return still passes through finally, so the semaphore is always
                // released.
                return null;
            }

            targetFile = FillDirAndZip(files);
        }
        catch (Exception e)
        {
        }
        finally
        {
            _tuiSemaphore.Release();
        }
        // Any exception while collecting or zipping leaves targetFile null, and the call ends here
        // with null.
        if (targetFile == null)
        {
            Log.Error("开始上传目标日志文件不存在！");
            return null;
        }
        if (File.Exists(targetFile.FullName))
        {
            // Requests a user-bound token, unlike the anonymous request in UploadLogsAsync; on
            // failure the ZIP is deleted and null returned.
            ApiResponse<UploadTokensResp>? res= await App.GetService<EngineClient>().PostUploadTokens(Consts.LogUploadFileKeyV1, Consts.LogUploadFilePrefix);
            if (!res.IsSuccess)
            {
                SafeDeleteFile(targetFile.FullName);
                return null;
            }

            Log.Information("开始上传文件：{FilePath}", targetFile.FullName);

            string uploadRes = await App.GetService<DefaultUploadService>().UploadFile(res.Data.UploadUrl,
                res.Data.UploadToken, targetFile.FullName);
            SafeDeleteFile(targetFile.FullName);
            Log.Information("完成UploadLogs：{Result}", uploadRes);
            if (!uploadRes.IsNullOrEmpty())
            {
                await App.GetService<EngineClient>()
                    .UploadedLog(userId, startTime, endTime, uploadRes, targetFile.Name);
            }

            return uploadRes;
        }

        return null;
    }

    /// <summary>
    ///     上传指定时间段的日志（不关联用户）
    /// </summary>
    public async Task<string> UploadLogsAsync(DateTime startTime, DateTime endTime)
    {
        Log.Information("CurrentPhase$.UploadLogs：{StartTime} ~ {EndTime}", startTime, endTime);
        List<FileInfo>? files = Directory.GetFiles(LogHelper.GetLogDir())
            .Select(path => new FileInfo(path))
            .OrderBy(item => item.LastWriteTime)
            .Where(item => SafeFileAccess(item, startTime, endTime))
            .ToList();
        if (files.IsNullOrEmpty())
        {
            return null;
        }

        FileInfo? targetFile = FillDirAndZip(files);
        if (targetFile == null)
        {
            Log.Error("开始上传目标日志文件不存在！");
            return null;
        }

        if (!File.Exists(targetFile.FullName))
        {
            return null;
        }

        // Uses the anonymous token request, and the later report carries no user ID.
        ApiResponse<UploadTokensResp>? res = await App.GetService<EngineClient>().PostUploadTokensV1(Consts.LogUploadFileKeyV1, Consts.LogUploadFilePrefix);
        if (!res.IsSuccess)
        {
            SafeDeleteFile(targetFile.FullName);
            return null;
        }

        Log.Information("开始上传文件：{FilePath}", targetFile.FullName);

        string uploadRes = await App.GetService<DefaultUploadService>().UploadFile(res.Data.UploadUrl,
            res.Data.UploadToken, targetFile.FullName);
        SafeDeleteFile(targetFile.FullName);
        Log.Information("完成UploadLogs：{Result}", uploadRes);
        if (!uploadRes.IsNullOrEmpty())
        {
            await App.GetService<EngineClient>()
                .UploadedLog(startTime, endTime, uploadRes, targetFile.Name);
        }

        return uploadRes;
    }

    private bool SafeFileAccess(FileInfo item, DateTime startTime, DateTime endTime)
    {
        try
        {
            // A file qualifies when its life overlaps the window: last written at or after the
            // start and created at or before the end. For a 10:00–12:00 window, a file created at
            // 09:00 and written at 10:30 qualifies; one created at 12:30 does not, nor does any
            // empty file.
            return File.Exists(item.FullName) && item.Length > 0 && item.LastWriteTime >= startTime &&
                   item.CreationTime <= endTime;
        }
        catch (Exception e)
        {
            return false;
        }
    }

    /// <summary>
    /// 触发服务端主动上传日志
    /// </summary>
    public async Task TriggerUploadUserLogsAsync()
    {
        // Asks the engine to start a log upload covering the last two days up to now, in local
        // time.
        await App.GetService<EngineClient>().TriggerUploadLogs(DateTime.Now.AddDays(-2), DateTime.Now);
    }

    /// <summary>
    /// 临时创建日志文件夹并打包成 ZIP，上传到上传服务获取 URL，并向 API 服务上报
    /// </summary>
    public void UploadDiagnosticFileAsync(string filePath, string userId = "")
    {
        string tempDir = null;
        string zipPath = null;

        try
        {
            // 1. 创建临时目录
            string count = $"temp_{Guid.NewGuid()}";
            tempDir = Path.Combine(Path.GetTempPath(), count);
            Directory.CreateDirectory(tempDir);

            // 2. 将文件复制到临时目录
            string tempFilePath = Path.Combine(tempDir, Path.GetFileName(filePath));
            // Throws if filePath does not exist; the catch logs it, and finally removes the
            // folder.
            File.Copy(filePath, tempFilePath);

            // 3. 打包成 ZIP
            zipPath = Path.Combine(Path.GetTempPath(), count + ".zip");
            ZipFile.CreateFromDirectory(tempDir, zipPath);

            // 4. 获取上传 token 与上传服务地址，上传文件并上报 user log URL
            _ = UploadZipAndRecordLogUrl(zipPath, userId);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "上传失败");
        }
        finally
        {
            // The folder can be removed at once because the upload reads only the finished ZIP;
            // the ZIP itself is left for the background task.
            if (tempDir != null && Directory.Exists(tempDir))
            {
                try
                {
                    Directory.Delete(tempDir, true);
                }
                catch { /* 忽略清理失败 */ }
            }
        }
    }

    private async Task UploadZipAndRecordLogUrl(string zipPath, string userId)
    {
        try
        {
            ApiResponse<UploadTokensResp> tokenRes;
            var engine = App.GetService<EngineClient>();
            bool hasUser = !userId.IsNullOrEmpty();
            // A user ID selects the user-bound token request and the report that includes the
            // user, while its absence selects the anonymous pair.
            if (hasUser)
            {
                tokenRes = await engine.PostUploadTokens(Consts.LogUploadFileKeyV1, Consts.LogUploadFilePrefix);
            }
            else
            {
                tokenRes = await engine.PostUploadTokensV1(Consts.LogUploadFileKeyV1, Consts.LogUploadFilePrefix);
            }

            if (!tokenRes.IsSuccess)
            {
                return;
            }

            var uploadService = App.GetService<DefaultUploadService>();
            string logUrl = await uploadService.UploadFile(tokenRes.Data.UploadUrl, tokenRes.Data.UploadToken, zipPath);

            if (logUrl.IsNullOrEmpty())
            {
                return;
            }

            // The reported window runs from one hour before today's midnight to now; at 15:30 it
            // is 23:00 yesterday to 15:30 today.
            DateTime now = DateTime.Now;
            string fileName = Path.GetFileName(zipPath);
            if (hasUser)
            {
                await engine.UploadedLog(userId, now.Date.AddHours(-1), now, logUrl, fileName);
            }
            else
            {
                await engine.UploadedLog(now.Date.AddHours(-1), now, logUrl, fileName);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "上传失败");
        }
        finally
        {
            try
            {
                // The ZIP is deleted on every path, including a failed token request or an empty
                // upload result.
                File.Delete(zipPath);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "临时文件清理失败");
            }
        }
    }
}
