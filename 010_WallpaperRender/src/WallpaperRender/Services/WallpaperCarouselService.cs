/*
 * Runs a wallpaper carousel that steps through the playlist held by the carousel settings and asks
 * the wallpaper service to show each entry on the selected display. Public commands (Start, Next,
 * Previous, PlayAt, Restore) and timer ticks all end in PlayIndex, which a one-slot semaphore runs
 * one at a time. The carousel status lives in _currentStatus and is copied to the registry along
 * with the last played id. UpdatePlayList uses that id to find the current position again after
 * the list reloads. Failed plays mark entries unavailable, count repeated error codes per
 * wallpaper type, and raise events so listeners can update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WallpaperRender.Consts;
using WallpaperRender.Exceptions;
using WallpaperRender.Helpers;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using Serilog;
using Common.Interface;
using System.Diagnostics;
using Common.Consts;
using Common.Utils;
using Common.Helpers;
using Common.Rpc.Models;
using System.Threading;
using Common.Lang;
using Common.Extensions;

namespace WallpaperRender.Services
{
    /// <summary>
    /// The constructor subscribes to the wallpaper service's error event and to the timer, so each
    /// instance reacts to every error that service reports. Handlers run on whichever thread raises
    /// them; only PlayIndex is serialized.
    /// </summary>
    public class WallpaperCarouselService
    {
        // Keys of the carousel operation's request and response arguments (WallpaperCarouselReq.ExArgs,
        // RespArgs), shared with the UI process.
        public const string ARG_KEY_STATUS = nameof(ARG_KEY_STATUS);
        /// <summary>
        /// Each value equals its own identifier through nameof, so renaming a constant also changes
        /// the key string that the other side must match.
        /// </summary>
        public const string ARG_KEY_UNAVAILABLE = nameof(ARG_KEY_UNAVAILABLE);
        public const string ARG_KEY_DESIGNED_START_WPID = nameof(ARG_KEY_DESIGNED_START_WPID);

        /// <summary>
        /// Raised after every status transition in Restore, Start, Pause, Offline and Stop.
        /// </summary>
        public event EventHandler CarouselStatusChanged;
        /// <summary>
        /// Item1 is the id of the previously tracked wallpaper, or LangKeys.SpaceStr when there was
        /// none. Item2 is the playlist entry just played, and can be null if its id is no longer
        /// found.
        /// </summary>
        public event EventHandler<Tuple<string, ICarouselWallpaperModel>> CarouselWallpaperChanged;
        /// <summary>
        /// Carries the error code and the failing entry. The entry can be null when its id is not
        /// in the reloaded playlist.
        /// </summary>
        public event EventHandler<Tuple<int, ICarouselWallpaperModel>> CarouselWallpaperError;
        /// <summary>
        /// Carries LangKeys message keys, not finished text.
        /// </summary>
        public event EventHandler<string> CarouselWallpaperNotification;
        public event EventHandler<ICarouselWallpaperModel> CarouselWallpaperStatusChanged;
        /// <summary>
        /// Raised with LangKeys.CarouselDesktopDance when the scene-switch counter reaches
        /// _switchTimes.
        /// </summary>
        public event EventHandler<string> CarouselWallpaperReport;


        /// <summary>
        /// CarouselBusy treats a current count of zero as "a play is in progress". When PlayIndex
        /// starts a nested PlayIndex after a failure, the nested call waits here, so it runs only
        /// after the outer finally releases the semaphore.
        /// </summary>
        private readonly SemaphoreSlim _carouselSem = new SemaphoreSlim(1, 1);
        /// <summary>
        /// A value of -1 means no position yet. Next from -1 computes (-1 + 1 + cnt) % cnt, which
        /// is 0, so the first entry is tried first.
        /// </summary>
        private int _index = -1;

        readonly IUserSettingsService _userSettings;
        readonly ICarouselSettingsService _carouselSettings;

        readonly IWallpaperService _wallpaperService;
        readonly IDisplayService _displayService;

        /// <summary>
        /// The wallpaper object taken from the wallpaper service after a successful set. Its status
        /// event is subscribed while it is tracked. It is set to null after an error on it or after
        /// Stop.
        /// </summary>
        private IWallpaper? _lastWallpaper = null;

        /// <summary>
        /// Mirrored to the registry key k.CkStatus on every change. UpdateCarouselRestore re-arms
        /// the timer only while this is Started.
        /// </summary>
        private Common.Rpc.Models.CarouselStatus _currentStatus = Common.Rpc.Models.CarouselStatus.Stopped;
        /// <summary>
        /// Written by StopForRestore and read and reset by Restore(); any value other than Stopped
        /// makes NeedRestore true.
        /// </summary>
        private Common.Rpc.Models.CarouselStatus _statusForRestore = Common.Rpc.Models.CarouselStatus.Stopped;


        //key:type, value:error code
        private Dictionary<WallpaperType, List<int>> _errRecords = new Dictionary<WallpaperType, List<int>>();

        /// <summary>
        /// Each Tick goes to OnCarouselTimerTick. UpdateCarouselRestore restarts the timer with the
        /// configured interval after each play attempt.
        /// </summary>
        CustomThreadingTimer _carouselTimer = new CustomThreadingTimer(1000);

        /// <summary>
        /// While HoldForRecord has set this, timer ticks return without switching wallpaper.
        /// </summary>
        private bool _holdCarousel = false;

        /// <summary>
        /// Ids already seen by NeedReport. It only grows for the life of the instance.
        /// </summary>
        private List<string> _reported = new List<string>();

        /// <summary>
        /// Counts successful switches to scene-type wallpapers since the last report or reset.
        /// </summary>
        private int _switchCounter = 0;

        private int _switchTimes = 66535;

        public WallpaperCarouselService(IUserSettingsService userSettings, IDisplayService displayManager, IWallpaperService wallpaperService, ICarouselSettingsService carouselSettings)
        {
            _userSettings = userSettings;
            _carouselSettings = carouselSettings;
            _displayService = displayManager;
            _wallpaperService = wallpaperService;

            _wallpaperService.WallpaperChanged += OnWallpaperServiceWallpaperChanged;
            _wallpaperService.WallpaperError += OnWallpaperServiceWallpaperError;

            _carouselTimer.Tick += OnCarouselTimerTick;

            _carouselSettings = carouselSettings;

            // Clears run-time fields left in the persisted playlist, so an instance never starts
            // with stale Playing, Failed or unavailable marks.
            ResetCarouselWallpaperStatus();
        }

        /// <summary>
        /// Resets Status, FailedCount and UnAvailable on each entry of the snapshot, then calls
        /// Save on the settings. An empty or missing playlist just leads to a Save with nothing
        /// changed.
        /// </summary>
        public void ResetCarouselWallpaperStatus()
        {
            //清除轮播壁纸的状态, 防止状态异常没有清空
            var wallpapers = GetReadPlaylist();
            foreach (var wallpaper in wallpapers)
            {
                wallpaper.Status = CarouselWallpaperStatus.None;
                wallpaper.FailedCount = 0;
                wallpaper.UnAvailable = false;
            }
            _carouselSettings.Save<List<ICarouselWallpaperModel>>();
        }

        public Common.Rpc.Models.CarouselStatus CurrentStatus()
        {
            return _currentStatus;
        }

        public void HoldForRecord()
        {
            _holdCarousel = true;
            Log.Information("hold carousel for recording");
        }

        public void ReleaseRecord()
        {
            _holdCarousel = false;
            Log.Information("release carousel for record");
        }

        /// <summary>
        /// Starts the scene-switch count over and sets its limit. With the default of 100, the
        /// hundredth successful scene switch raises CarouselWallpaperReport.
        /// </summary>
        public void ResetDDProjectSwitchTimes(int maxTimes = 100)
        {
            _switchCounter = 0;
            _switchTimes = maxTimes;
        }

        #region carousel restore
        /// <summary>
        /// Finds the registry's last played id in the freshly loaded list. If that id is missing,
        /// _index stays as it was, so the position follows the wallpaper rather than a stale
        /// number.
        /// </summary>
        private void UpdateCurrentIndexByUnavailableWallpaper()
        {
            var currentWallpaper = Common.Extensions.LangExtensions.SafeString(
                RegistryHelper.GetCarouselRegistryValue(k.CkWallpaperId));

            _index = GetCarouselWallpaperIndex(currentWallpaper);
        }

        private void OnWallpaperServiceWallpaperChanged(object? sender, EventArgs e)
        {
        }

        /// <summary>
        /// Ignores exceptions that are not WallpaperException and those with code 10108. It acts
        /// only when the error's model is the same object as the tracked wallpaper's model. It
        /// clears the entry's status, drops _lastWallpaper so PlayIndex won't treat that wallpaper
        /// as still showing, waits 500 ms, and then calls Next.
        /// </summary>
        private async void OnWallpaperServiceWallpaperError(object sender, Exception e)
        {
            if (e is WallpaperException werr)
            {
                Log.Information("error wallpaper id: {id}", werr.Model?.WallpaperInfo?.Id);
                if (werr.ErrCode == 10108)
                {
                    Log.Information("Infringed skip {code}", werr.ErrCode);
                    return;
                }
                if (_lastWallpaper != null && werr.Model == _lastWallpaper.Model)
                {
                    Log.Information("Error Wallpaper Playing: {playing}", werr.Model);
                    var wallpaperId = _lastWallpaper.Model.WallpaperInfo.Id;
                    var wallpaper = GetCarouselWallpaperById(wallpaperId);
                    if (wallpaper != null)
                    {
                        wallpaper.Status = CarouselWallpaperStatus.None;
                        this.CarouselWallpaperStatusChanged?.Invoke(this, wallpaper);
                    }                   
                    _lastWallpaper = null;
                    await Task.Delay(500);
                    Next();
                    GetReadPlaylist();
                    // The entry passed here can be null when the failed id is no longer in the
                    // playlist.
                    this.CarouselWallpaperError?.Invoke(this, new Tuple<int, ICarouselWallpaperModel>(werr.ErrCode, wallpaper));
                }
            }
        }

        /// <summary>
        /// Plays one playlist position and decides what comes next: stop, re-arm the timer, go
        /// offline, or skip to the next available entry. Any path that does not play re-arms the
        /// timer through UpdateCarouselRestore, which does nothing unless the status is Started.
        /// Callers start it without awaiting.
        /// </summary>
        private async Task PlayIndex(int index, bool restore = false)
        {
            await _carouselSem.WaitAsync();
            try
            {
                var playlist = GetReadPlaylist();
                if (playlist.Count == 0)
                {
                    Log.Information("carousel list is empty");
                    // Not awaited. Stop runs while this call still holds the semaphore, and force
                    // makes it run even when already stopped.
                    _ = Stop(true, true);
                    return;
                }
                if (index < 0 || index >= playlist.Count)
                {
                    Log.Error("invalid index range");
                    UpdateCarouselRestore();
                    return;
                }
                // When the target is already the tracked wallpaper, nothing is set again. Only the
                // timer is re-armed, so the next tick moves on.
                if (_lastWallpaper != null && playlist[index].Id == _lastWallpaper.Model.WallpaperInfo.Id)
                {
                    Log.Information("current index {index} wallpaper has been playing, change to next wallpaper", this._index);
                    UpdateCarouselRestore();
                    return;
                }

                var wallpaper = playlist[index];
                var display = _userSettings.Settings.SelectedDisplay;
                // Builds a new carousel model from the playlist entry's type, id, resolution, file
                // path and game fields.
                var model = new WallpaperModel
                    (
                        new WallpaperInfoModel
                        {
                            Type = wallpaper.Type,
                            Id = wallpaper.Id,
                            Resolution = wallpaper.Resolution,
                        },
                        LibraryItemType.gallery
                    )
                {
                    FilePath = wallpaper.Path,
                    IsCarousel = true,
                    GameId = wallpaper.GameId,
                    GameName = wallpaper.GameName,
                };
                // A restore reuses the token and user id saved on the entry by an earlier
                // successful play (see below).
                if (restore)
                {
                    model.IsRestore = true;
                    model.Token = wallpaper.RestoreToken;
                    model.UserId = wallpaper.RestoreUserId;
                }
                var ec = await _wallpaperService.SetCarouselWallpaperAsync(
                    model,
                    display,
                    false
                );
                if (ec == 0)
                {
                    var playedId = wallpaper.Id;
                    // Stays LangKeys.SpaceStr unless a previous wallpaper was tracked. It then
                    // holds that previous id, which is used to reset its entry and as Item1 of
                    // CarouselWallpaperChanged.
                    string wallpaperId = LangKeys.SpaceStr;
                    Log.Information("Current wallpaper ID: {wallpaperId}", playedId);
                    // The registry id is what UpdatePlayList and Restore use later to find this
                    // wallpaper's position again.
                    RegistryHelper.SetCarouselRegistryValue(k.CkWallpaperId, playedId);
                    if (_lastWallpaper != null)
                    {
                        // Unsubscribes from the replaced wallpaper so its later status events can
                        // no longer stop or restart the timer.
                        _lastWallpaper.WallpaperStatusChanged -= OnWallpaperStatusChanged;
                        wallpaperId = _lastWallpaper.Model.WallpaperInfo.Id;
                    }

                    //当前播放的index, 不一定等于this._index, 因此搜索出来的index才是准确的index
                    if (_wallpaperService.Wallpapers.Count > 0)
                    {
                        // Takes the first wallpaper the service lists as the new tracked
                        // wallpaper.
                        this._lastWallpaper = _wallpaperService.Wallpapers[0];
                        this._lastWallpaper.WallpaperStatusChanged += OnWallpaperStatusChanged;
                    }

                    // Re-arms the timer and stamps CarouselExpireTime on the newly tracked
                    // wallpaper, which StartTimer checks later.
                    UpdateCarouselRestore();

                    var carouselWallpapers = GetReadPlaylist();
                    var carouselWallpaper = GetCarouselWallpaperById(wallpaperId);
                    if (carouselWallpaper != null)
                    {
                        carouselWallpaper.Status = CarouselWallpaperStatus.None;
                        this.CarouselWallpaperStatusChanged?.Invoke(this, carouselWallpaper);
                    }
                    int idx = carouselWallpapers.FindIndex(e => e.Id == playedId);

                    ICarouselWallpaperModel? nextCarouselWallpaper = null;
                    if (idx >= 0)
                    {
                        Log.Information("Next Carousel Wallpaper Index {idx}", idx);
                        this._index = idx;
                        nextCarouselWallpaper = carouselWallpapers[idx];
                        if (nextCarouselWallpaper != null)
                        {
                            Log.Information("Current wallpaper ID: {wallpaperId}", nextCarouselWallpaper.Id);

                            // A success clears this entry's failure count and the error record for
                            // its type, ending any run of errors toward blocking.
                            nextCarouselWallpaper.FailedCount = 0;
                            nextCarouselWallpaper.Status = CarouselWallpaperStatus.Playing;
                            // _lastWallpaper is set above only when the wallpaper service lists
                            // at least one wallpaper.
                            nextCarouselWallpaper.RestoreToken = _lastWallpaper?.Model.Token;
                            nextCarouselWallpaper.RestoreUserId = _lastWallpaper?.Model.UserId;

                            this.AnalyzeWallpaperErrorCode(nextCarouselWallpaper.Type, 0);

                            this.CarouselWallpaperStatusChanged?.Invoke(this, nextCarouselWallpaper);
                        }
                    }
                    this.CarouselWallpaperChanged?.Invoke(this, new Tuple<string, ICarouselWallpaperModel>(wallpaperId, nextCarouselWallpaper));

                    try
                    {
                        // Only scene types count. With _switchTimes at 100, the switch that brings
                        // the counter from 99 to 100 raises the report, resets the counter and
                        // starts ForceReport without awaiting it.
                        if (Common.Extensions.LangExtensions.IsSceneWallpaperType(wallpaper.Type))
                        {
                            if (++_switchCounter >= _switchTimes)
                            {
                                this.CarouselWallpaperReport?.Invoke(this, LangKeys.CarouselDesktopDance);
                                Log.Information("Daily force report ({counter}/{switchtimes})", _switchCounter, _switchTimes);
                                _switchCounter = 0;
                                _ = ForceReport(wallpaper.Id);
                            }
                            else
                            {
                                Log.Information("Daily report counter: ({counter}/{switchtimes})", _switchCounter, _switchTimes);
                            }
                        }
                    }
                    catch (Exception ) { }

                }
                else if (ec == 10500)
                {
                    // With this code, no entry status changes and nothing is skipped. The timer is
                    // re-armed so a later tick tries again.
                    Log.Information("wallpaper is busy, wait for next carousel");
                    UpdateCarouselRestore();
                }
                else
                {
                    // For any other code, network access is checked first. Without it the carousel
                    // goes Offline and the entry is not blamed.
                    var notAccess = await WallpaperPlayerHelper.CheckNetworkAvailable() == false;

                    if (notAccess)
                    {
                        this.Offline();
                    }
                    else
                    {
                        var currentWallpaper = this.GetCarouselWallpaperById(wallpaper.Id);
                        if (currentWallpaper != null)
                        {
                            Log.Information("set wallpaper error, current wallpaper: {wallpaper}", currentWallpaper.Id);
                            // Codes 20121 and 10101 make an entry unavailable at once. Other codes
                            // add to FailedCount, and only those other codes feed the per-type
                            // error records.
                            if (ec == 20121) // 壁纸损坏
                            {
                                currentWallpaper.Status = CarouselWallpaperStatus.Damaged;
                                currentWallpaper.UnAvailable = true;
                            }
                            else if (ec == 10101) //网络违规
                            {
                                currentWallpaper.Status = CarouselWallpaperStatus.Infringed;
                                currentWallpaper.UnAvailable = true;
                            }
                            else
                            {
                                currentWallpaper.Status = CarouselWallpaperStatus.Failed;
                                currentWallpaper.FailedCount++;
                                // Example: an entry that has failed twice fails again, FailedCount
                                // goes from 2 to 3, and it becomes unavailable.
                                if (currentWallpaper.FailedCount >= 3)
                                {
                                    Log.Information("current wallpaper failed count over {cnt} times", currentWallpaper.FailedCount);
                                    currentWallpaper.UnAvailable = true;
                                }
                                this.AnalyzeWallpaperErrorCode(currentWallpaper.Type, ec);
                            }
                            this.CarouselWallpaperStatusChanged?.Invoke(this, currentWallpaper);
                        }
                        this.CarouselWallpaperError?.Invoke(this, new Tuple<int, ICarouselWallpaperModel>(ec, currentWallpaper));

                        //检查本地轮播中还有可用的壁纸，若有，播放下一张，若无，结束轮播
                        if (CheckCarouselAvalilble())
                        {
                            Log.Information("still has next wallpaper, play next");
                            // Picks the next available entry after the failed position. The nested
                            // PlayIndex waits on the semaphore that this call releases in finally.
                            var playing = this.PlayingWallpaper(index, 1);
                            _ = this.PlayIndex(playing);
                        }
                        else
                        {
                            Log.Information("no next wallpaper available, stop");
                            _ = Stop();
                            var msg = LangKeys.CarouselNoWallpaperAvaliable;
                            this.CarouselWallpaperNotification?.Invoke(this, msg);
                        }
                    }                   
                }
            }
            catch (Exception err)
            {
                // Any exception while playing re-arms the timer, so the carousel tries again at
                // the next tick instead of stopping.
                Log.Error(err, "carousel play at index return error, try to restart");
                UpdateCarouselRestore();
            }
            finally
            {
                _carouselSem.Release();
            }            
        }

        //check is all wallpaper unavailable
        private bool CheckCarouselAvalilble()
        {
            // Returns true at the first entry not marked unavailable. An empty playlist returns
            // false, which makes the failure path stop the carousel.
            foreach (var item in this.GetReadPlaylist())
            {
                if (item.UnAvailable == false)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs detached from PlayIndex. After 6000 ms it logs and pauses the wallpaper with the
        /// given id, whatever happened during the wait.
        /// </summary>
        private async Task ForceReport(string id)
        {
            await Task.Delay(6000);
            {
                Log.Information("timeout to force report, seems background not responding");
                WallpaperPlayerHelper.PauseWallpaper(id);
            }
        }

        /// <summary>
        /// Tracks consecutive identical error codes per type key. The first error creates the list.
        /// A code that differs from any recorded one clears the list before it is added, so codes
        /// A, A, B leave [B], while A, A, A reaches three and blocks the type. The list is not
        /// cleared on blocking, so each further identical error blocks and notifies again. An
        /// errcode of zero or below clears the record.
        /// </summary>
        private void AnalyzeWallpaperErrorCode(WallpaperType type, int errcode)
        {
            if (errcode > 0)
            {
                // Every scene-type wallpaper is recorded under the Video key, so errors from all
                // scene types count together. A success (errcode 0) clears the entry under the
                // same key, so any scene type clears the shared Video record.
                var key = !Common.Extensions.LangExtensions.IsSceneWallpaperType(type) ? type : WallpaperType.Video;
                if (!_errRecords.ContainsKey(key))
                {
                    _errRecords.Add(key, new List<int> { errcode });
                    return;
                }
                var records = _errRecords[key];
                if (records.Any(e => e != errcode))
                {
                    //如果出现同一类型不同错误编码时, 说明已经是不同的错误, 清除之前类型的错误 
                    records.Clear();
                }
                records.Add(errcode);
                //错误码类型记录大于等于3时, 不再尝试播放此壁纸
                if (records.Count >= 3)
                {
                    Log.Information("type: {0}, records over 3 times, errcode: {1}", key, errcode);
                    BlockWallpaperType(key);
                    this.CarouselWallpaperNotification?.Invoke(this, LangKeys.CarouselSwitchWallpaperErrorEnough);
                }
            }
            else
            {
                var key = !Common.Extensions.LangExtensions.IsSceneWallpaperType(type) ? type : WallpaperType.Video;
                if (_errRecords.ContainsKey(key))
                {
                    _errRecords[key].Clear();
                }
            }
        }

        /// <summary>
        /// Marks an entry Failed and unavailable when its type equals the given type, or when both
        /// its type and the given type are scene types. It raises a status event for each entry it
        /// marks.
        /// </summary>
        private void BlockWallpaperType(WallpaperType type)
        {
            Log.Information("block wallpaper of type: {0}", type);
            var wallpapers = this.GetReadPlaylist();
            foreach (var wallpaper in wallpapers)
            {
                if (wallpaper.Type == type || (Common.Extensions.LangExtensions.IsSceneWallpaperType(wallpaper.Type) && Common.Extensions.LangExtensions.IsSceneWallpaperType(type)))
                {
                    Log.Debug("set wallpaper {id} as unavailable", wallpaper.Id);
                    wallpaper.Status = CarouselWallpaperStatus.Failed;
                    wallpaper.UnAvailable = true;
                    this.CarouselWallpaperStatusChanged?.Invoke(this, wallpaper);
                }
            }
        }
        #endregion

        #region carousel its api
        /// <summary>
        /// Falls back to the current _index when the id is not found, for example an empty id or an
        /// entry that was removed.
        /// </summary>
        private int GetCarouselWallpaperIndex(string wallpaperId)
        {
            int idx = this.GetReadPlaylist().FindIndex(e => e.Id == wallpaperId);
            if (idx < 0)
            {
                return this._index;
            }
            return idx;
        }

        private int NextCarouselWallpaper()
        {
            return PlayingWallpaper(this._index, 1);
        }

        private int PrevCarouselWallpaper()
        {
            return PlayingWallpaper(this._index, -1);
        }

        /// <summary>
        /// Walks at most cnt steps from idx in the given direction, wrapping around. With cnt 5,
        /// idx 4 and direction 1 it looks at 0; with idx 0 and direction -1 it looks at (0 - 1 + 5)
        /// % 5, which is 4. Unavailable entries that are Damaged, Infringed or Offline are marked
        /// Offline and deleted along the way. If nothing is available, or the list is empty, idx is
        /// returned unchanged.
        /// </summary>
        private int PlayingWallpaper(int idx, int direction)
        {
            var wallpapers = this.GetReadPlaylist();
            int cnt = wallpapers.Count;
            int newIndex = idx;
            for (int i = 0; i < cnt; ++i)
            {
                newIndex = (newIndex + direction + cnt) % cnt;
                var wallpaper = wallpapers[newIndex];
                if (wallpaper.UnAvailable == false)
                {
                    // Deletions during the walk shift positions, so the index comes from a fresh
                    // playlist. If entry 1 was deleted and entry 2 is available, the result is 1.
                    return this.GetReadPlaylist().FindIndex(e => e.Id == wallpaper.Id);
                }
                if (wallpaper.Status == CarouselWallpaperStatus.Damaged
                    || wallpaper.Status == CarouselWallpaperStatus.Infringed
                    || wallpaper.Status == CarouselWallpaperStatus.Offline)
                {
                    wallpaper.Status = CarouselWallpaperStatus.Offline;
                    DeleteCarouselWallpaper(wallpaper);
                    this.CarouselWallpaperStatusChanged?.Invoke(this, wallpaper);
                }
            }
            return idx;
        }

        private void UpdateCarouselRestore()
        {
            if (_currentStatus != Common.Rpc.Models.CarouselStatus.Started)
            {
                return;
            }
            // The interval is stored in seconds. A value of 30 gives 30000 ms, and a missing or
            // non-positive value falls back to 3 minutes.
            int timeout = Common.Extensions.LangExtensions.SafeInt(RegistryHelper.GetCarouselRegistryValue(k.CkCarouselInterval), 0);
            timeout = timeout > 0 ? timeout * 1000 : 3 * 60 * 1000;

            _carouselTimer.Restart(timeout);
            if (_lastWallpaper != null)
            {
                _lastWallpaper.Model.CarouselExpireTime = TimeUtils.TimeStamp() + timeout;
            }
        }


        #endregion



        #region exposed api

        /// <summary>
        /// Each call returns a new list, so positions found in two separate calls can differ if the
        /// settings reload in between. A null playlist gives an empty list.
        /// </summary>
        public List<ICarouselWallpaperModel> GetReadPlaylist()
        {
            //改用快照的方式，防止playlist引用被修改了
            var list = new List<ICarouselWallpaperModel>();
            var carouselWallpapers = _carouselSettings.CarouselWallpapers;
            if (carouselWallpapers != null)
            {
                list.AddRange(carouselWallpapers);
            }
            return list;
        }

        public void DeleteCarouselWallpaper(ICarouselWallpaperModel model)
        {
            Log.Information("delete wallpaper id: {0}", model.Id);
            // Removes by id from the carousel settings. Snapshots already handed out still contain
            // the entry.
            this._carouselSettings.Remove(model.Id);
        }

        public ICarouselWallpaperModel? GetCarouselWallpaperById(string id)
        {
            return GetReadPlaylist().Find(e => e.Id == id);
        }

        /// <summary>
        /// Reloads first so _index matches the registry id. It returns null when _index is -1 or
        /// past the end.
        /// </summary>
        public ICarouselWallpaperModel? GetCurrentCarouselWallpaper()
        {
            this.UpdatePlayList();
            return GetReadPlaylist().ElementAtOrDefault(this._index);
        }

        /// <summary>
        /// Reloading re-syncs _index from the registry before the next available entry is chosen.
        /// The play itself is not awaited.
        /// </summary>
        public void Next()
        {
            this.UpdatePlayList();
            _ = PlayIndex(NextCarouselWallpaper());
        }

        public void Previous()
        {
            this.UpdatePlayList();
            _ = PlayIndex(PrevCarouselWallpaper());
        }

        /// <summary>
        /// The index is not checked here. PlayIndex rejects out-of-range values and only re-arms
        /// the timer for them.
        /// </summary>
        public void PlayAt(int index)
        {
            this.UpdatePlayList();
            _ = PlayIndex(index);
        }

        /// <summary>
        /// Only stores the value. A running timer keeps its interval until the next
        /// UpdateCarouselRestore.
        /// </summary>
        public void SetInterval(int seconds)
        {
            RegistryHelper.SetCarouselRegistryValue(k.CkCarouselInterval, seconds);
        }

        /// <summary>
        /// Changes the entry's UnAvailable flag through the snapshot. Save is not called here, and
        /// out-of-range indexes are ignored.
        /// </summary>
        public void SetWallpaperAvailable(int index, bool available)
        {
            var wallpapers = this.GetReadPlaylist();
            if (index >= 0 && index < wallpapers.Count)
            {
                wallpapers[index].UnAvailable = !available;
            }
        }


        /// <summary>
        /// Replays the status saved by StopForRestore, then resets it to Stopped, so a second call
        /// logs "no need to restore" and returns.
        /// </summary>
        public void Restore()
        {
            if (!NeedRestore())
            {
                Log.Information("no need to restore");
                return;
            }
            this.Restore((int)this._statusForRestore);
            this._statusForRestore = Common.Rpc.Models.CarouselStatus.Stopped;
        }


        /// <summary>
        /// Accepts only Offline, Paused or Started, and does nothing when the status would not
        /// change. Offline is turned into Started. The wallpaper is played with restore tokens even
        /// for Paused, but UpdateCarouselRestore then does not re-arm the timer because the status
        /// is not Started.
        /// </summary>
        public void Restore(int status)
        {
            if (status == (int)this._currentStatus)
            {
                Log.Information("current status {status} need not to restore", status);
                return;
            }
            if (status != (int)Common.Rpc.Models.CarouselStatus.Offline
                && status != (int)Common.Rpc.Models.CarouselStatus.Paused
                && status != (int)Common.Rpc.Models.CarouselStatus.Started)
            {
                Log.Information("invalid status {status} to restore", status);
                return;
            }
            if (status == (int)Common.Rpc.Models.CarouselStatus.Offline)
            {
                status = (int)Common.Rpc.Models.CarouselStatus.Started;
            }
            // Read before UpdatePlayList so the position is looked up by the id that was last
            // played.
            var wallpaperId = LangExtensions.SafeString(RegistryHelper.GetCarouselRegistryValue(k.CkWallpaperId));
            this.UpdatePlayList();
            if (GetReadPlaylist().Count == 0)
            {
                Log.Information("no carousel list, stop to restore");
                // Forced, so the stop also runs when the status is already Stopped.
                _ = Stop(true, true);
                return;
            }

            int idx = this.GetCarouselWallpaperIndex(wallpaperId);
            _currentStatus = (Common.Rpc.Models.CarouselStatus)status;

            //需要先设置状态
            RegistryHelper.SetCarouselRegistryValue(k.CkStatus, (int)_currentStatus);

            //需要先设置状态，再Play
            _ = PlayIndex(idx, true);

            //重置状态，必须放在后面
            this.CarouselStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// With no id and a status already Started, it returns true and does nothing. Otherwise the
        /// status becomes Started before any play. If a play is in progress it returns false and
        /// leaves the status Started without playing. An unknown id plays the current _index.
        /// </summary>
        public bool Start(string wallpaper = null)
        {
            if (_currentStatus == Common.Rpc.Models.CarouselStatus.Started && LangExtensions.IsNullOrEmpty(wallpaper))
            {
                return true;
            }
            _currentStatus = Common.Rpc.Models.CarouselStatus.Started;
            RegistryHelper.SetCarouselRegistryValue(k.CkStatus, (int)_currentStatus);
            Log.Information("start carousel service");
            UpdatePlayList();

            this.CarouselStatusChanged?.Invoke(this, EventArgs.Empty);

            if (CarouselBusy())
            {
                Log.Information("wait for change wallpaper, skip this");
                return false;
            }
            if (LangExtensions.IsNullOrEmpty(wallpaper))
            {
                Next();
            }
            else
            {
                var index = this.GetCarouselWallpaperIndex(wallpaper);
                _ = PlayIndex(index);
            }
            return true;
        }

        /// <summary>
        /// Acts only from Started or Offline. It stops the timer but leaves the tracked wallpaper
        /// showing.
        /// </summary>
        public void Pause()
        {
            if (_currentStatus != Common.Rpc.Models.CarouselStatus.Started
                && _currentStatus != Common.Rpc.Models.CarouselStatus.Offline)
            {
                return;
            }
            StopTimer();
            _currentStatus = Common.Rpc.Models.CarouselStatus.Paused;
            RegistryHelper.SetCarouselRegistryValue(k.CkStatus, (int)_currentStatus);
            Log.Information("puase carousel service");

            this.CarouselStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Acts only from Started. It stops the timer so no further switches happen, and notifies
        /// listeners with LangKeys.OfflineSwitchWallpaper.
        /// </summary>
        public void Offline()
        {
            if (_currentStatus != Common.Rpc.Models.CarouselStatus.Started)
            {
                return;
            }
            StopTimer();
            _currentStatus = Common.Rpc.Models.CarouselStatus.Offline;
            RegistryHelper.SetCarouselRegistryValue(k.CkStatus, (int)_currentStatus);
            Log.Information("set status to offline");
            CarouselStatusChanged?.Invoke(this, EventArgs.Empty);
            this.CarouselWallpaperNotification?.Invoke(this, LangKeys.OfflineSwitchWallpaper);
        }

        /// <summary>
        /// Saves the current status for Restore and stops without closing the wallpaper. If the
        /// carousel was already Stopped, the saved status is Stopped and NeedRestore stays false.
        /// </summary>
        public void StopForRestore()
        {
            this._statusForRestore = this._currentStatus;
            _ = Stop(false, false);
        }

        public bool NeedRestore()
        {
            return (int)this._statusForRestore != (int)Common.Rpc.Models.CarouselStatus.Stopped;
        }

        /// <summary>
        /// Returns early when already Stopped unless force is set. closewallpaper also closes the
        /// tracked wallpaper through the service. The tracked entry is reset to None and the
        /// wallpaper is no longer tracked.
        /// </summary>
        public async Task Stop(bool closewallpaper = false, bool force = false)
        {
            if (!force && this._currentStatus == Common.Rpc.Models.CarouselStatus.Stopped)
            {
                return;
            }

            StopTimer();

            this._currentStatus = Common.Rpc.Models.CarouselStatus.Stopped;
            RegistryHelper.SetCarouselRegistryValue(k.CkStatus, (int)_currentStatus);
            Log.Information("stop carousel service");

            if (_lastWallpaper != null)
            {
                if (closewallpaper)
                {
                    await _wallpaperService.CloseWallpaper(_lastWallpaper.Model, true);
                }
                var id = _lastWallpaper.Model.WallpaperInfo.Id;
                var carouselWallpaper = GetCarouselWallpaperById(id);
                if (carouselWallpaper != null)
                {
                    carouselWallpaper.Status = CarouselWallpaperStatus.None;
                    this.CarouselWallpaperStatusChanged?.Invoke(this, carouselWallpaper);
                }
                _lastWallpaper = null;
            }

            CarouselStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Acts only while Started. If the tracked wallpaper has an expire time and
        /// TimeUtils.GetSpan of it is below zero, the timer is restarted with the expire time minus
        /// the current timestamp. In every other case it switches at once through Next.
        /// </summary>
        public void StartTimer()
        {
            if (_currentStatus != Common.Rpc.Models.CarouselStatus.Started)
            {
                return;
            }
            if (_lastWallpaper != null && _lastWallpaper.Model.CarouselExpireTime > 0 &&
                TimeUtils.GetSpan(_lastWallpaper.Model.CarouselExpireTime) < 0)
            {
                Log.Information("carousel timer expired: {id}", _lastWallpaper.Model.WallpaperInfo.Id);
                _carouselTimer.Restart((int)(_lastWallpaper.Model.CarouselExpireTime - TimeUtils.TimeStamp()));
                return;
            }
            Next();
        }

        public void StopTimer()
        {
            _carouselTimer.Stop();
        }

        /// <summary>
        /// The order matters: settings must reload before the registry id is looked up, or the
        /// index would point into the old list.
        /// </summary>
        public void UpdatePlayList()
        {
            _carouselSettings.LoadAll();
            UpdateCurrentIndexByUnavailableWallpaper();
        }

        /// <summary>
        /// Stops and closes the wallpaper when the reloaded playlist is empty. Because this stop is
        /// not forced, it does nothing if the carousel is already Stopped.
        /// </summary>
        public void UpdateCarouselList()
        {
            UpdatePlayList();
            if (GetReadPlaylist().Count == 0)
            {
                _ = Stop(true);
            }
        }

        /// <summary>
        /// An empty id always returns true. Any other id returns true only the first time this
        /// instance sees it.
        /// </summary>
        public bool NeedReport(string id)
        {
            if (LangExtensions.IsNullOrEmpty(id))
            {
                return true;
            }
            if (!_reported.Contains(id))
            {
                _reported.Add(id);
                return true;
            }
            return false;
        }
        #endregion

        #region utils
        private bool CarouselBusy()
        {
            // True while some PlayIndex holds the semaphore.
            return _carouselSem.CurrentCount == 0;
        }

        private void OnCarouselTimerTick(object sender, TimerTickEventArgs e)
        {
            if (_holdCarousel)
            {
                return;
            }
            // The timer is stopped before switching. PlayIndex re-arms it through
            // UpdateCarouselRestore once the attempt finishes.
            StopTimer();
            Next();
        }

        private void OnWallpaperStatusChanged(object? sender, EventArgs e)
        {
            // Only events from the tracked wallpaper count. If it is paused, the timer stops. Any
            // other status change goes to StartTimer, which either restarts the timer or switches
            // at once.
            if (sender is IWallpaper wallpaper && wallpaper == this._lastWallpaper)
            {
                Log.Information("current wallpaper {id} status changed", _lastWallpaper.Model.WallpaperInfo.Id);
                if (_lastWallpaper.IsPaused)
                {
                    StopTimer();
                    return;
                }
                StartTimer();
            }
        }
        #endregion

    }
}
