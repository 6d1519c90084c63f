/*
 * Collects log files whose lifetime overlaps a requested time window, packs copies of them into
 * one zip inside the log directory, uploads it and reports the returned URL to EngineClient. Each
 * upload path filters the log directory, hands the list to ValidateLogFiles (copy into a temp
 * folder, zip it, remove the folder), gets an upload target, calls
 * DefaultUploadService.UploadFile, deletes the zip and calls UploadedLog only when a non-empty URL
 * comes back. Both UploadUserLogsAsync overloads first pass through CanUpload, a sliding one-hour
 * limiter shared by calls on the same instance. The original log files are only read and copied,
 * never deleted.
 */
using System;
using System.IO;
using PrideNo.Net;
using System.Linq;
using Common.Extensions;
using Common.Helpers;
using Common.Utils;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Common.Models;
using Newtonsoft.Json;
using Serilog;
using Window = Microsoft.UI.Xaml.Window;
using System.IO.Compression;
using System.Collections.Concurrent;
using System.Collections.Generic;
using File = System.IO.File;

namespace PrideNo.Services
{
    /// <summary>
    /// The limiter state lives in instance fields, so the hourly limit only spans calls made on the
    /// same TraceReportService instance.
    /// </summary>
    public class TraceReportService
    {
        /// <summary>
        /// Upload endpoint used by the five-argument UploadUserLogsAsync when the caller passes no
        /// upload URL.
        /// </summary>
        private const string defUploadUrl = "https://upload.example/file/new/";
        
        // 上报频次控制相关
        private readonly Queue<DateTime> _uploadTimestamps = new();
        /// <summary>
        /// Guards _uploadTimestamps, because Queue&lt;T&gt; is not safe for concurrent readers and
        /// writers.
        /// </summary>
        private readonly object _uploadLock = new object();
        private const int MaxUploadsPerHour = 3;

        /// <summary>
        /// 检查是否可以上传（1小时内最多3次）
        /// </summary>
        private bool CanUpload()
        {
            var now = DateTime.UtcNow;
            // Sliding window: with uploads recorded at 10:00, 10:20 and 10:40, a call at 10:50 is
            // refused, while a call at 11:01 first dequeues 10:00 (older than 10:01), leaves two
            // entries and is allowed.
            var oneHourAgo = now.AddHours(-1);
            
            lock (_uploadLock)
            {
                // 清理1小时前的记录
                while (_uploadTimestamps.Count > 0 && _uploadTimestamps.Peek() < oneHourAgo)
                {
                    _uploadTimestamps.Dequeue();
                }
                
                // 检查是否达到频次限制
                if (_uploadTimestamps.Count >= MaxUploadsPerHour)
                {
                    Log.Warning("上报频次超限：1小时内最多允许上报 {Max} 次", MaxUploadsPerHour);
                    // Refused calls are not recorded, so repeated attempts do not push the next
                    // allowed time further out.
                    return false;
                }
                
                // 记录本次上报时间
                _uploadTimestamps.Enqueue(now);
                // The slot is taken before any file work, so an upload that later fails or finds
                // no logs still counts toward the three.
                return true;
            }
        }

        /// <summary>
        /// 删除单个文件
        /// </summary>
        private static void DeleteFile(string filePath)
        {
            try
            {
                // A missing file only produces a warning, which lets callers delete the zip
                // without checking for it first.
                if (!File.Exists(filePath))
                {
                    Log.Warning("文件不存在: " + filePath);
                    return;
                }
                
                // Every exception below is logged and swallowed, so the calling upload flow
                // continues even when the zip stays on disk.
                File.Delete(filePath);
                
                // 验证删除是否成功
                if (!File.Exists(filePath))
                {
                    Log.Information("文件删除成功: " + filePath);
                }
                else
                {
                    Log.Error("文件删除失败，文件仍然存在: " + filePath);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Error("文件访问权限不足，无法删除: " + filePath);
            }
            catch (IOException ex)
            {
                Log.Error("删除文件时发生IO错误: " + filePath + ", 错误: " + ex.Message);
            }
            catch (Exception ex)
            {
                Log.Error("删除文件时发生未知错误: " + ex.Message);
            }
        }

        /// <summary>
        /// 删除文件夹及其所有内容
        /// </summary>
        private static void DeleteDirectory(string directoryPath)
        {
            try
            {
                if (!Directory.Exists(directoryPath))
                {
                    Log.Warning("文件夹不存在: " + directoryPath);
                    return;
                }
                
                // Recursive delete, which removes the copied log files inside the temp folder
                // along with it.
                Directory.Delete(directoryPath, true);
                
                // 验证删除是否成功
                if (!Directory.Exists(directoryPath))
                {
                    Log.Information("文件夹删除成功: " + directoryPath);
                }
                else
                {
                    Log.Error("文件夹删除失败，文件夹仍然存在: " + directoryPath);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Error("文件夹访问权限不足，无法删除: " + directoryPath);
            }
            catch (IOException ex)
            {
                Log.Error("删除文件夹时发生IO错误: " + directoryPath + ", 错误: " + ex.Message);
            }
            catch (Exception ex)
            {
                Log.Error("删除文件夹时发生未知错误: " + ex.Message);
            }
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        private static void CopyFile(string sourcePath, string destPath)
        {
            try
            {
                // A source that vanished after filtering is skipped silently, so one missing log
                // does not stop the others being copied.
                if (!File.Exists(sourcePath))
                {
                    return;
                }
                
                // The first successful copy creates the temp folder; if every copy fails, no
                // folder exists and CompressFolder does nothing.
                var destDirectory = Path.GetDirectoryName(destPath);
                if (!Directory.Exists(destDirectory))
                {
                    Directory.CreateDirectory(destDirectory);
                }
                
                // Overwrite is on, so a file already at the destination is replaced instead of
                // throwing.
                File.Copy(sourcePath, destPath, true);
            }
            catch (Exception ex)
            {
                Log.Error("复制文件时发生错误: " + ex.Message);
            }
        }

        /// <summary>
        /// 压缩文件夹
        /// </summary>
        private static void CompressFolder(string folderPath, string outputPath)
        {
            try
            {
                // Returning here skips DeleteDirectory, which is harmless because there is nothing
                // to remove.
                if (!Directory.Exists(folderPath))
                {
                    return;
                }
                
                // CreateFromDirectory throws if the output file already exists; the catch only
                // logs, and the caller then detects failure by checking for the zip.
                ZipFile.CreateFromDirectory(folderPath, outputPath);
                
                Log.Information("压缩文件夹" +  folderPath + "成功" + " 压缩后路径 " + outputPath);
            }
            catch (Exception ex)
            {
                Log.Error("压缩文件夹时发生错误: " + ex.Message);
                outputPath = null;
            }
            
            // Runs after both success and failure, so the temp copies are removed once zipping has
            // been attempted.
            DeleteDirectory(folderPath);
        }

        /// <summary>
        /// 将日志文件打包为压缩文件
        /// </summary>
        private FileInfo ValidateLogFiles(List<FileInfo> validLogFiles)
        {
            var tempLogDirPath = "temp_logs_" + TimeUtils.TimeStampInS();
            // The temp folder, and therefore the zip beside it, sits inside the log directory,
            // named from TimeUtils.TimeStampInS.
            var tempLogDir = System.IO.Path.Combine(LogHelper.GetLogDir(), tempLogDirPath.ToString());
            // Result stays null if no zip appears, so the caller's null check stops the upload and
            // the original logs are kept.
            FileInfo validFile = null;
            
            // Files are copied oldest-written first; each copy fails independently, so a partial
            // set can still be zipped.
            foreach (var fileInfo in validLogFiles)
            {
                var destPath = System.IO.Path.Combine(tempLogDir, fileInfo.Name);
                CopyFile(fileInfo.FullName, destPath);
            }
            
            var zipPath = tempLogDir + ".zip";
            CompressFolder(tempLogDir, zipPath);
            
            // CompressFolder returns nothing, so the zip's presence on disk is the only sign that
            // packing worked.
            if (File.Exists(zipPath))
            {
                validFile = new FileInfo(zipPath);
            }

            return validFile;
        }

        /// <summary>
        /// 上报用户日志 - 支持按用户ID和指定token、upload URL
        /// </summary>
        public async Task UploadUserLogsAsync(string userId, DateTime startTime, DateTime endTime, string token, string uploadUrl)
        {
            // A refused call returns without an error; the only trace is the warning logged by
            // CanUpload.
            if (!CanUpload())
            {
                return;
            }

            Log.Information("开始上报日志，时间范围 {StartTime} 到 {EndTime}", startTime, endTime);
            // Keeps top-level files that overlap the window: for 10:00–12:00, a file created 09:00
            // and last written 10:30 is kept, one last written 09:50 or created 12:30 is not.
            var validLogFiles = Directory.GetFiles(LogHelper.GetLogDir())
                .Select(f => new FileInfo(f))
                .Where(f =>
                {
                    // Reading Length or the timestamps can throw if a file is removed or
                    // inaccessible; such files are left out instead of aborting the scan.
                    try
                    {
                        return File.Exists(f.FullName) &&
                        f.Length > 0 && f.LastWriteTime >= startTime && f.CreationTime <= endTime;
                    }
                    catch (Exception e)
                    {
                        return false;
                    }
                })
                .OrderBy(f => f.LastWriteTime)
                .ToList();

            if (!validLogFiles.IsNullOrEmpty())
            {
                var validFile = ValidateLogFiles(validLogFiles);
                if (validFile == null)
                {
                    Log.Error("没有找到需要上报的日志文件");
                    return;
                }
        
                if (File.Exists(validFile.FullName))
                {
                    Log.Information("准备文件上传 {FilePath}", validFile.FullName);

                    // The caller's token is used with either the caller's URL or the default
                    // endpoint, with no server token request.
                    var uploadUrlToUse = uploadUrl.IsNullOrEmpty() ? defUploadUrl : uploadUrl;
                    var url = await App.GetService<DefaultUploadService>().UploadFile(uploadUrlToUse, token, validFile.FullName);
                    // The zip is deleted whether or not the upload returned a URL; validFile.Name
                    // stays usable afterwards because FileInfo keeps the name.
                    DeleteFile(validFile.FullName);
            
                    Log.Information("文件上传完成，返回url {Url}", url);
                    if (!url.IsNullOrEmpty())
                    {
                        // Only a non-empty URL is reported, with the user id, the window and the
                        // zip name.
                        await App.GetService<EngineClient>().UploadedLog(userId, startTime, endTime, url, validFile.Name);
                    }
                }
            }
        }

        /// <summary>
        /// 上报指定用户的日志，未指定用户时上报所有日志
        /// </summary>
        public async Task UploadUserLogsAsync(string userId, DateTime startTime, DateTime endTime)
        {
            // This check covers the no-user branch too, because UploadLogsAsync does not call
            // CanUpload itself.
            if (!CanUpload())
            {
                return;
            }

            // No user id means the upload is for all logs, so it follows the UploadLogsAsync path.
            if (string.IsNullOrEmpty(userId))
            {
                await UploadLogsAsync(startTime, endTime);
            }
            else
            {
                Log.Information("开始上报日志，时间范围 {StartTime} 到 {EndTime}", startTime, endTime);
                var validLogFiles = Directory.GetFiles(LogHelper.GetLogDir())
                    .Select(f => new FileInfo(f))
                    .Where(f =>
                    {
                        try
                        {
                            return File.Exists(f.FullName) &&
                                   f.Length > 0 && f.LastWriteTime >= startTime && f.CreationTime <= endTime;
                        }
                        catch (Exception e)
                        {
                            return false;
                        }
                    })
                    .OrderBy(f => f.LastWriteTime)
                    .ToList();

                if (!validLogFiles.IsNullOrEmpty())
                {
                    var validFile = ValidateLogFiles(validLogFiles);
                    if (validFile == null)
                    {
                        Log.Error("没有找到需要上报的日志文件");
                        return;
                    }

                    if (File.Exists(validFile.FullName))
                    {
                        // The upload URL and token come from the server, requested with the "log"
                        // kind and the zip's file name.
                        var response = await App.GetService<EngineClient>().PostUploadTokens("log",validFile.Name);
                        if (!response.IsSuccess)
                        {
                            // When no upload target is granted the zip is removed, but the
                            // rate-limit slot stays used.
                            DeleteFile(validFile.FullName);
                            return;
                        }

                        Log.Information("准备文件上传 {FilePath}", validFile.FullName);
                        var url = await App.GetService<DefaultUploadService>()
                            .UploadFile(response.Data.UploadUrl, response.Data.UploadToken, validFile.FullName);
                        DeleteFile(validFile.FullName);

                        Log.Information("文件上传完成，返回url {Url}", url);
                        if (!url.IsNullOrEmpty())
                        {
                            await App.GetService<EngineClient>()
                                .UploadedLog(userId, startTime, endTime, url, validFile.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 上报所有日志
        /// </summary>
        public async Task UploadLogsAsync(DateTime startTime, DateTime endTime)
        {
            // Has no rate-limit check of its own, so direct callers are not limited by CanUpload.
            Log.Information("开始上报日志，时间范围 {StartTime} 到 {EndTime}", startTime, endTime);
            var validLogFiles = Directory.GetFiles(LogHelper.GetLogDir())
                .Select(f => new FileInfo(f))
                .Where(f =>
                {
                    try
                    {
                        return File.Exists(f.FullName) &&
                               f.Length > 0 && f.LastWriteTime >= startTime && f.CreationTime <= endTime;
                    }
                    catch (Exception e)
                    {
                        return false;
                    }
                })
                .OrderBy(f => f.LastWriteTime)
                .ToList();

            if (!validLogFiles.IsNullOrEmpty())
            {
                var validFile = ValidateLogFiles(validLogFiles);
                if (validFile == null)
                {
                    Log.Error("没有找到需要上报的日志文件");
                    return;
                }

                if (File.Exists(validFile.FullName))
                {
                    // Same flow as the per-user branch, but it requests the target through
                    // PostUploadTokensV1.
                    var response = await App.GetService<EngineClient>().PostUploadTokensV1("log", validFile.Name);
                    if (!response.IsSuccess)
                    {
                        DeleteFile(validFile.FullName);
                        return;
                    }

                    Log.Information("准备文件上传 {FilePath}", validFile.FullName);
                    var url = await App.GetService<DefaultUploadService>()
                        .UploadFile(response.Data.UploadUrl, response.Data.UploadToken, validFile.FullName);
                    DeleteFile(validFile.FullName);

                    Log.Information("文件上传完成，返回url {Url}", url);
                    if (!url.IsNullOrEmpty())
                    {
                        // Reported through the UploadedLog overload without a user id.
                        await App.GetService<EngineClient>()
                            .UploadedLog(startTime, endTime, url, validFile.Name);
                    }
                }
            }
        }

        /// <summary>
        /// 进入程序后的默认触发器
        /// </summary>
        public async Task TriggerUploadUserLogsAsync()
        {
            // Does not upload anything here; it only passes EngineClient a window covering the
            // last two days in local time.
            await App.GetService<EngineClient>().TriggerUploadLogs(DateTime.Now.AddDays(-2), DateTime.Now);
        }
    }
}
