/*
 * Builds password-protected zip wallpaper packages, either from a single file or from the folder
 * that holds a chosen file, and extracts such packages back into a destination folder.
 * WallpaperPackageGenerator holds an id and a Format. Its async generate method fills a zip and
 * stores the chosen file's name as Base64-encoded JSON in the zip comment. It then saves the zip
 * into the shared temp directory on a worker thread and reports through the PackagingProgress and
 * PackageResult events. WallpaperPackageService hands out generators keyed by a caller id or a new
 * GUID. On extraction it reads that comment back and skips unpacking when every file entry already
 * exists; otherwise it rebuilds the target folder and marks its files hidden and system. Format
 * has to be set before generating for the web check to run.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Ionic.Zip;

using Serilog;
using Constants = Common.Constants;
using WallpaperType = Common.Consts.WallpaperType;
using FileUtils = Common.Utils.FileUtils;
using MD5Utils = Common.Utils.MD5Utils;
using Common.Extensions;

namespace Common.Services
{
    /// <summary>
    /// Progress state (_hastFolder and _precentage) lives on the instance, so it is overwritten or
    /// carried over between calls to the generate method on the same generator.
    /// </summary>
    public class WallpaperPackageGenerator
    {
        #region events
        /// <summary>
        /// 打包进度变量
        /// </summary>
        public event EventHandler<WallpaperGeneratePackagingProgress>? PackagingProgress;
        /// <summary>
        /// 打包结果变量
        /// </summary>
        public event EventHandler<WallpaperGeneratePackagingResult>? PackageResult;
        #endregion

        #region params
        /// <summary>
        /// temp目录
        /// </summary>
        private readonly string _tempDir = Constants.CommonPaths.TempDir;
        /// <summary>
        /// uuid
        /// </summary>
        public string Id;
        /// <summary>
        /// 创建壁纸包类型
        /// </summary>
        public WallpaperType Format;//壁纸包类型
        /// <summary>
        /// 文件夹、文件模式
        /// </summary>
        private bool _hastFolder;
        /// <summary>
        /// 进度百分比
        /// </summary>
        private double _precentage;
        #endregion

        #region constructor
        /// <summary>
        /// The id is copied into every result and progress event, and the shorter overload below
        /// also uses it as the zip password.
        /// </summary>
        public WallpaperPackageGenerator(string id)
        {
            Id = id;
        }
        #endregion

        #region methods
        /// <summary>
        /// 创建包,源可为文件和目录
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="deleteSource">创建成壁纸包后,是否删除源文件夹</param>
        /// <param name="encryptFilename">加锁包是否修改名称,否则包原始文件夹会被揭露</param>
        /// <returns></returns>
        public Task<WallpaperGeneratePackagingResult?> GenerateCustomPackageAsync(string path, bool isDirectory, bool deleteSource = false, bool encryptFilename = false)
        {
            // Passes the generator's Id as the password argument, so a package built through this
            // overload opens with the id string.
            return GenerateCustomPackageAsync(path, Id, isDirectory, deleteSource, encryptFilename);
        }
        /// <summary>
        /// Returns null for an empty path, a missing file, or any exception thrown outside the save
        /// step, and none of those paths raises PackageResult. Otherwise the result comes back
        /// after PackageResult has fired, with success, savepath, size and ErrorMessage filled from
        /// the save attempt.
        /// </summary>
        [SuppressMessage("Reliability", "CA2007:请考虑对等待的任务调用 ConfigureAwait", Justification = "<挂起>")]
        public async Task<WallpaperGeneratePackagingResult?> GenerateCustomPackageAsync(
            string path, string password, bool isDirectory, bool deleteSource, bool encryptFilename)
        {
            try
            {
                if (path.IsNullOrEmpty())
                {
                    return null;
                }
                using ZipFile? zipFile = new(Encoding.Default);
                // OnPackagingProgress reads this flag later to choose entry-count or byte-count
                // progress.
                _hastFolder = isDirectory;
                // 创建包
                if (isDirectory)
                {
                    // In folder mode the path still names a file; that file must exist, and its
                    // parent directory is what gets packaged.
                    FileInfo file = new(path);
                    if (!file.Exists)
                    {
                        return null;
                    }
                    WallpaperGeneratePackagingResult result = new();
                    result.sourcepath = path;
                    result.id = Id;
                    DirectoryInfo? root = file.Directory;
                    // path is reassigned to the folder, so AddDirectory below adds the whole
                    // folder, placing it under the in-archive directory given by Rkeys.pa.aF().
                    path = root.FullName;//压缩包内根目录为设置的文件夹
                    // 额外数据:原始文件名,用于根据选择的文件打开包
                    WallpaperData tag = new()
                    {
                        originalfile = file.Name,
                    };
                    // Password is set before entries are added, because DotNetZip applies it to
                    // entries as they are added.
                    zipFile.Password = password;
                    // ExtractCustomPackageAsync reverses this with Base64Decode and
                    // JsonToObject<WallpaperData>.
                    zipFile.Comment = tag.JsonStringify().Base64Encode();//附加原生文件metadata
                    zipFile.AddDirectory(path, Rkeys.pa.aF());
                    // Subscribed after the entries are added; save-progress events fire only
                    // during Save.
                    zipFile.SaveProgress += OnPackagingProgress;
                    #region 检查壁纸类型
                    // Only web-format packages are checked, against the entries just added. A
                    // failed check raises PackageResult and returns without saving anything.
                    if (Format == WallpaperType.web)
                    {
                        string? verify = VerifyWebPackage(zipFile);
                        if (verify != null)
                        {
                            result.success = false;
                            result.ErrorMessage = verify;
                            PackageResult?.Invoke(this, result);
                            return result;
                        }
                    }
                    #endregion
                    // 加密模式,文件名用后缀加密字符串代替
                    string name = root.Name + Rkeys.pa.Hh();
                    // With encryptFilename the name becomes the MD5 of the folder's full path plus
                    // the same suffix, so the same folder always maps to the same temp file name.
                    if (encryptFilename)
                    {
                        name = MD5Utils.MD5String(root.FullName) + Rkeys.pa.Hh();
                    }
                    string savePath = Path.Combine(_tempDir, name);
                    result.savepath = savePath;
                    result.password = password;
                    result.format = Format;
                    // Save runs on a thread-pool thread, so the PackagingProgress events raised
                    // during Save come from that thread, not from the caller's.
                    await Task.Run(() =>
                    {
                        try
                        {
                            zipFile.Save(savePath);
                            result.success = true;
                            using FileStream fs = File.OpenRead(savePath);
                            result.size = fs.Length;
                        }
                        catch (Exception ex)
                        {
                            result.success = false;
                            result.ErrorMessage = GetZipFailureMessage(ex);
                            // 压缩失败不删除,之后可以手动处理
                            Log.Error(ex, "Error saving wallpaper package");
                        }
                        finally
                        {
                            // Fires whether the save succeeded or failed, and before the awaiting
                            // caller receives the result.
                            PackageResult?.Invoke(this, result);
                        }
                    });
                    // The source is deleted only after the save has finished, and only when it
                    // succeeded. The delete is recursive, so the whole folder goes, not just the
                    // selected file.
                    if (deleteSource && result.success)
                    {
                        root.Delete(true);
                    }
                    return result;
                }
                else
                {
                    // File mode: a missing file falls through to the null return below.
                    FileInfo file = new(path);
                    if (file.Exists)
                    {
                        WallpaperGeneratePackagingResult result = new();
                        result.id = Id;
                        result.sourcepath = path;

                        // 额外数据:原始文件名,用于根据选择的文件打开包
                        WallpaperData tag = new()
                        {
                            originalfile = file.Name,
                        };
                        zipFile.Password = password;
                        // Same metadata as folder mode, serialized directly with Json.NET rather
                        // than through the JsonStringify extension.
                        zipFile.Comment = Newtonsoft.Json.JsonConvert.SerializeObject(tag).Base64Encode();//附加原生文件metadata

                        zipFile.AddFile(path, Rkeys.pa.aF());
                        zipFile.SaveProgress += OnPackagingProgress;
                        // The base name is the file name with its extension text replaced by the
                        // Rkeys.pa.aF() value; Replace acts on every occurrence of that text, not
                        // only the trailing one. A name with no extension is used whole.
                        string baseName = string.IsNullOrEmpty(file.Extension) ? file.Name : file.Name.Replace(file.Extension, Rkeys.pa.aF());
                        string name = baseName + Rkeys.pa.Hh();
                        if (encryptFilename)
                        {
                            // Hashes the file's own full path here, rather than a folder path.
                            name = MD5Utils.MD5String(file.FullName) + Rkeys.pa.Hh();
                        }
                        string savePath = Path.Combine(_tempDir, name);
                        result.savepath = savePath;
                        result.password = password;
                        result.format = Format;
                        await Task.Run(() =>
                        {
                            try
                            {
                                zipFile.Save(savePath);
                                result.success = true;
                                using FileStream fs = File.OpenRead(savePath);
                                result.size = fs.Length;
                            }
                            catch (Exception ex)
                            {
                                result.success = false;
                                result.ErrorMessage = GetZipFailureMessage(ex);
                                // 不处理
                                Log.Error(ex, "Error saving wallpaper package");
                            }
                            finally
                            {
                                PackageResult?.Invoke(this, result);
                            }
                        });
                        if (deleteSource && result.success)
                        {
                            // As in folder mode, this runs only when the save succeeded.
                            file.Delete();
                        }
                        return result;
                    }
                }
                // Reached only in file mode when the file does not exist.
                return null;
            }
            catch (Exception)
            {
                // Any error before the save is swallowed and reported only as null, with no
                // PackageResult event.
                return null;
            }
        }
        #region privates
        /// <summary>
        /// web壁纸特性验证
        /// </summary>
        /// <param name="zipFile"></param>
        /// <returns></returns>
        [SuppressMessage("Security", "CA1862:使用 \"StringComparison\" 方法重载来执行不区分大小写的字符串比较", Justification = "<挂起>")]
        private static string? VerifyWebPackage(ZipFile zipFile)
        {
            // Both lists are compared against lower-cased extensions, which include the leading
            // dot that Path.GetExtension returns.
            string[] commonExts = [Rkeys.pa.bD(), Rkeys.pa.bd()];
            string[] invalidExts = [Rkeys.pa.bE(), Rkeys.pa.be(), Rkeys.pa.bF()];
            bool commonExtFound = false;
            bool invalidExtFound = false;
            foreach (ZipEntry entry in zipFile.Entries)
            {
                string? fileName = entry.FileName;
                string ext = Path.GetExtension(fileName ?? Rkeys.pa.aF());
                if (!string.IsNullOrEmpty(ext))
                {
                    ext = ext.ToLowerInvariant();
                    // Because of the else-if, an extension is counted in at most one list; the two
                    // flags accumulate independently across all entries.
                    if (Array.IndexOf(commonExts, ext) >= 0) commonExtFound = true;
                    else if (Array.IndexOf(invalidExts, ext) >= 0) invalidExtFound = true;
                }
            }
            // A commonExts hit wins: its message is returned even when an invalidExts extension is
            // also present.
            if (commonExtFound) //使用此后缀会报错
            {
                return Rkeys.pa.bf();
            }
            if (invalidExtFound) //使用此后缀会报错
            {
                return Rkeys.pa.bG();
            }
            // Null means the package passed the check.
            return null;
        }
        /// <summary>
        /// getZipFailureMessage
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        [SuppressMessage("Globalization", "CA1310:指定 StringComparison 以实现正确性", Justification = "<挂起>")]
        [SuppressMessage("Performance", "CA1307:为提高清晰度，请显式指定 StringComparison", Justification = "<挂起>")]
        private static string GetZipFailureMessage(Exception ex)
        {
            // Only a ZipException whose message contains the Rkeys.pa.bg() text, compared
            // case-insensitively, gets the specific message. Any other exception, including an IO
            // error while saving or reading the size, gets the general one.
            if (ex is ZipException zex && zex.Message != null && zex.Message.Contains(Rkeys.pa.bg(), StringComparison.OrdinalIgnoreCase))
            {
                return Rkeys.pa.bH();
            }
            return Rkeys.pa.bh();
        }
        /// <summary>
        /// 压缩进度更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPackagingProgress(object? sender, SaveProgressEventArgs e)
        {
            // Raw counters are copied as they are; progress stays 0 unless the matching total is
            // positive.
            WallpaperGeneratePackagingProgress progress = new()
            {
                bytesPackaged = e.BytesTransferred,
                bytesTotal = e.TotalBytesToTransfer,
                filesPackaged = e.EntriesSaved,
                filesTotal = e.EntriesTotal,
                isFolder = _hastFolder,
            };
            // Folder mode measures entries saved and file mode measures bytes; with a single
            // entry, a count ratio could only be 0 or 1.
            if (_hastFolder)//targetDir is a folder
            {
                if (e.EntriesTotal > 0)//添加文件夹下的文件和文件夹对数据进行转换
                {
                    // For example, 3 of 7 entries saved gives 0.428…, which the rounding below
                    // turns into 0.43.
                    progress.progress = e.EntriesSaved / (double)e.EntriesTotal;
                }
            }
            else//targetDir is a file
            {
                if (e.TotalBytesToTransfer > 0)//添加文件夹下的文件和文件夹对数据进行转换
                {
                    progress.progress = e.BytesTransferred / (double)e.TotalBytesToTransfer;
                }
            }
            // Rounding to two places makes nearby values collapse, so listeners see steps of 0.01
            // at finest.
            progress.progress = Math.Round(progress.progress, 2);
            progress.id = Id;
            // An event fires only when the rounded value exceeds the highest one this instance has
            // seen, so at most 100 events are raised (0.01 through 1.00) and 0 never fires.
            // _precentage is only ever raised, and it carries over between calls on the same
            // generator.
            if (progress.progress > _precentage)
            {
                _precentage = progress.progress;
                PackagingProgress?.Invoke(this, progress);
            }
        }
        #endregion
        #endregion
    }
    /// <summary>
    /// Apart from the temp path, this class keeps no state; it creates generators and extracts
    /// packages.
    /// </summary>
    public class WallpaperPackageService
    {
        #region params
        /// <summary>
        /// temp目录
        /// </summary>
        private readonly string _tempDir = Constants.CommonPaths.TempDir;
        #endregion
        #region constructor
        // 构造
        public WallpaperPackageService() { }
        #endregion
        #region methods
        #region packageGenerate
        /// <summary>
        /// 创建包生成
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public WallpaperPackageGenerator CreatePackageGenerator(string id)
        {
            // An empty id falls back to a fresh GUID-based id.
            if (id.IsNullOrEmpty())
            {
                return CreatePackageGenerator();
            }
            return new WallpaperPackageGenerator(id);
        }
        /// <summary>
        /// 创建包生成
        /// </summary>
        /// <returns></returns>
        public WallpaperPackageGenerator CreatePackageGenerator()
        {
            // Uses a new GUID formatted with the Rkeys.pa.bI() specifier, so each call yields a
            // different id.
            return new WallpaperPackageGenerator(Guid.NewGuid().ToString(Rkeys.pa.bI()));
        }
        #endregion
        #region packageExtractor
        /// <summary>
        /// 解压包
        /// </summary>
        /// <param name="path">包路径</param>
        /// <param name="destPath">解压后包的目标路径</param>
        /// <param name="password">密码</param>
        /// <returns></returns>
#pragma warning disable CA2007
        public async Task<WallpaperExtractPackageInfo?> ExtractCustomPackageAsync(string path, string destPath, string password)
        {
            // Declared outside the try so the catch can remove a partial extraction. It is set
            // inside the worker lambda, so it stays null if ZipFile.Read fails first.
            string? fileExtractFullPath = null;
            try
            {
                if (!path.IsNullOrEmpty())
                {
                    FileInfo fileInfo = new(path);
                    if (fileInfo.Exists)
                    {
                        WallpaperExtractPackageInfo result = new();
                        await Task.Run(() =>
                        {
                            #region common
                            using ZipFile zipFile = ZipFile.Read(fileInfo.FullName);
                            zipFile.Password = password;
                            // The output folder is named after the package file, extension
                            // included, under destPath; for example, D:\w plus x.zip gives the
                            // folder D:\w\x.zip.
                            fileExtractFullPath = Path.Combine(destPath, fileInfo.Name);
                            result.data = zipFile.Comment.Base64Decode().JsonToObject<WallpaperData>();
                            // 如果文件存在就不解压
                            bool needExtract = false;
                            // Directory entries are ignored. Only a missing file triggers
                            // extraction, and existing files are not compared by content.
                            foreach (ZipEntry entry in zipFile.Entries)
                            {
                                if (!entry.IsDirectory && !File.Exists(Path.Combine(fileExtractFullPath, entry.FileName)))
                                {
                                    needExtract = true;
                                    break;
                                }
                            }
                            // When extraction is needed, the whole folder is rebuilt. Attributes
                            // are first reset to Normal so hidden, system or read-only files can
                            // be deleted; then the folder is removed, recreated and refilled.
                            if (needExtract)
                            {
                                // ~~删旧~~更新
                                SetFilesNormal(fileExtractFullPath);
                                FileUtils.SafeDelete(fileExtractFullPath);
                                // 解压
                                Directory.CreateDirectory(fileExtractFullPath);
                                ExtractFiles(zipFile, fileExtractFullPath);
                                // Hidden and System are applied after extraction, which is why
                                // SetFilesNormal must run before the next delete or overwrite.
                                SetHiddenFileForDir(fileExtractFullPath);
                            }
                            result.path = fileExtractFullPath;
                            #endregion
                        });
                        return result;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "extractCustomPackageAsync");
                // Removes the extraction folder, including one that already existed, if the
                // failure came after the path was set, for example in ExtractFiles or
                // SetHiddenFileForDir.
                if (!fileExtractFullPath.IsNullOrEmpty())
                {
                    FileUtils.SafeDelete(fileExtractFullPath);
                }
                else
                {
                    Log.Error("fileExtractFullPath is null when call extractCustomPackageAsync. $path:{fileExtractFullPath}", fileExtractFullPath);
                }
                return null;
            }
        }
#pragma warning restore CA2007
        #region privates
        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="path"></param>
        private void ExtractFiles(ZipFile zipFile, string path)
        {
            bool hasError = false;
            // Thrown only if an entry failed, and by then replaced with that entry's exception.
            Exception exception = new();
            string baseFullPath = Path.GetFullPath(path);
            // basePrefix ends in a separator so that a sibling such as C:\out\pkg2 does not pass
            // the prefix test for C:\out\pkg.
            string basePrefix = Path.EndsInDirectorySeparator(baseFullPath) ? baseFullPath : baseFullPath + Path.DirectorySeparatorChar;
            foreach (ZipEntry zipEntry in zipFile.Entries)
            {
                try
                {
                    // 一个一个文件解压 以便移动文件到正确位置。每解压一个文件会下一个文件覆盖添加到目录
                    // 先判断当前文件是否有文件夹路径,若没有先创建文件夹
                    string pathName = Path.GetFullPath(Path.Combine(baseFullPath, zipEntry.FileName));
                    // An entry that resolves outside the folder is refused by throwing into the
                    // per-entry catch; for example, ../x.txt under C:\out\pkg resolves to
                    // C:\out\x.txt.
                    if (!pathName.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException("Entry is outside the target directory: " + zipEntry.FileName);
                    }
                    // Creates the intermediate folders for a nested entry before extracting it.
                    string? root = Path.GetDirectoryName(pathName);
                    if (!Directory.Exists(root))
                    {
                        Directory.CreateDirectory(root);
                    }
                    if (File.Exists(pathName))//存在文件，先设置文件可读写，防止文件为只读无法更新
                    {
                        File.SetAttributes(pathName, FileAttributes.Normal);
                    }
                    // 若存在文件则覆盖
                    zipEntry.Extract(path, ExtractExistingFileAction.OverwriteSilently);
                }
                catch (Exception ex)
                {
                    // Errors are collected so the remaining entries still extract. Only the last
                    // exception is kept, and it is rethrown after the loop, which makes
                    // ExtractCustomPackageAsync delete the folder and return null.
                    hasError = true;
                    exception = ex;
                    Log.Error("Error extracting $file $type $message", zipEntry.FileName, ex.GetType().Name, ex.Message);
                }
            }
            if (hasError)
            {
                throw exception;
            }
        }
        /// <summary>
        /// 将文件夹下的文件属性设置为normal
        /// </summary>
        /// <param name="path"></param>
        private void SetFilesNormal(string path)
        {
            DirectoryInfo directoryInfo = new(path);
            if (!directoryInfo.Exists)
            {
                return;
            }
            // Subdirectories are listed before any file is touched, and the recursion covers the
            // whole tree. A missing folder is a no-op here, unlike in SetHiddenFileForDir.
            DirectoryInfo[] directionArr = directoryInfo.GetDirectories();
            //获取文件信息并设置为Normal
            foreach (FileInfo file in directoryInfo.GetFiles())
            {
                // Failures are logged and skipped per file, so one file that can't be changed does
                // not stop the walk.
                setAttributeNormal(file.FullName);
            }
            //检测子目录
            foreach (DirectoryInfo dir in directionArr)
            {
                SetFilesNormal(dir.FullName);
            }
        }
        /// <summary>
        /// 设置文件为normal
        /// </summary>
        /// <param name="path"></param>
        private void setAttributeNormal(string path)
        {
            try
            {
                File.SetAttributes(path, FileAttributes.Normal);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "setAttributeNormal");
            }
        }
        /// <summary>
        /// 将文件夹下所有文件设置为隐藏+系统
        /// </summary>
        /// <param name="path"></param>
        private void SetHiddenFileForDir(string path)
        {
            DirectoryInfo directoryInfo = new(path);
            if (!directoryInfo.Exists)
            {
                // Unlike SetFilesNormal, a missing folder is an error here; it propagates to the
                // extraction catch, and the message is prefixed with the Rkeys.pa.bj() text.
                throw new DirectoryNotFoundException(Rkeys.pa.bj() + directoryInfo.FullName);
            }
            DirectoryInfo[] directionArr = directoryInfo.GetDirectories();
            //获取文件信息并设置为隐藏+系统
            foreach (FileInfo file in directoryInfo.GetFiles())
            {
                // Attributes are replaced, not added: Hidden|System overwrites ReadOnly and any
                // other flag on each file. The folders themselves keep their own attributes.
                File.SetAttributes(file.FullName, FileAttributes.Hidden | FileAttributes.System);
            }
            //检测子目录
            foreach (DirectoryInfo dir in directionArr)
            {
                SetHiddenFileForDir(dir.FullName); //继续检测子目录
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
