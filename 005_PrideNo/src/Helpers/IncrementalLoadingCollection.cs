/*
 * Backs a XAML list with page-by-page loading. The list control calls LoadMoreItemsAsync, which
 * fetches one page of ItemsPerPage items from the source and appends them, and the page index
 * moves on only when that page succeeded. A one-slot semaphore lets just one page or banner load
 * run at a time, and IsLoading mirrors it. Refresh and clear requests that arrive during a load
 * are parked in two flags and replayed once the running load has released the semaphore.
 * Caller-supplied callbacks bracket each load so the UI can show progress, completion and errors.
 */
using Microsoft.UI.Xaml.Data;
using Serilog;
using System;
using System.Collections.ObjectModel;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace PrideNo.Helpers
{
    /// <summary>
    /// TSource supplies the pages of IType. The collection itself is the bound item list, so each
    /// loaded item is added here and raises the normal collection change events.
    /// </summary>
    public class IncrementalLoadingCollection<TSource, IType> : ObservableCollection<IType>, ISupportIncrementalLoading where TSource : IIncrementalSource<IType>
    {
        private readonly TSource _source;
        private readonly int _itemsPerPage;
        /// <summary>
        /// Invoked before every page request, so each request uses the parameter as it is at that
        /// moment rather than a value captured at construction. When it is null, the source
        /// receives a null parameter.
        /// </summary>
        private readonly Func<object> _parameterGetter;

        protected TSource Source => _source;
        protected int ItemsPerPage => _itemsPerPage;
        protected Func<object> ParameterGetter => _parameterGetter;

        /// <summary>
        /// Zero-based index of the next page to request. It rises by one only after a successful
        /// page and is reset to 0 by refresh and clear, so a failed page is requested again on
        /// retry.
        /// </summary>
        protected int CurrentPageIndex { get; set; }

        /// <summary>
        /// 是否正在加载，在加载时，如果进行下一轮的加载请求，则会等待当前请求完成
        /// </summary>
        private bool _isLoading;

        /// <summary>
        /// Total reported by the last successful page. RefreshAsync resets it to 0, and
        /// PropertyChanged is raised only when the value actually changes.
        /// </summary>
        public int Total
        {
            get => total;
            private set
            {
                if (value != total)
                {
                    total = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Total)));
                }
            }
        }

        /// <summary>
        /// True while a page or banner load is running. Refresh, retry, clear and banner refresh
        /// read it to decide whether to run now, defer or skip.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            private set
            {
                if (value != _isLoading)
                {
                    _isLoading = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(IsLoading)));
                }
            }
        }

        private bool _hasMoreItems;
        public bool HasMoreItems
        {
            get
            {
                // Once the token stored by the latest load is cancelled, this reports false
                // whatever the stored flag says.
                if (_cancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                return _hasMoreItems;
            }
            private set
            {
                if (value != _hasMoreItems)
                {
                    _hasMoreItems = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(HasMoreItems)));
                }
            }
        }

        /// <summary>
        /// 列表开始加载时，form是当前页
        /// </summary>
        public Func<int, Task> OnStartLoading { get; set; }

        /// <summary>
        /// 列表加载完成后，form是当前页,主要用于加载状态改变是在界面上的一些状态改变，例如：显示加载中、显示加载完成
        /// </summary>
        public Func<int, bool, Task> OnEndLoading { get; set; }

        /// <summary>
        /// banner开始加载时，form是当前页
        /// </summary>
        public Func<int, Task> OnStartBannerLoading { get; set; }

        /// <summary>
        /// banner加载完成后，form是当前页,主要用于加载状态改变是在界面上的一些状态改变，例如：显示加载中、显示加载完成
        /// </summary>
        public Func<int, Task> OnEndBannerLoading { get; set; }

        /// <summary>
        /// 数据加载发生异常时，from是当前页，主要用于显示异常
        /// </summary>
        public Action<int, string> OnError { get; set; }


        private int total = 0;

        /// <summary>
        /// Token from the most recent LoadMoreItemsAsync call. It is stored before waiting on the
        /// semaphore and is read by HasMoreItems and LoadBanner.
        /// </summary>
        private CancellationToken _cancellationToken;

        /// <summary>
        /// Set when RefreshAsync is called during a load, and the load replays the refresh once it
        /// finishes. It takes precedence over _needClearing: if both are set, the clear flag stays
        /// set until a later load ends.
        /// </summary>
        private bool _needRereshing = false;

        /// <summary>
        /// Set when ClearAndStopLoadAsync is called during a load. It is replayed after that load
        /// only if no refresh is pending.
        /// </summary>
        private bool _needClearing = false;
        

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="itemsPerPage">每页请求数量</param>
        /// <param name="parameterGetter">一个参数获取器，准备每次都通过参数获取器获取请求参数以保证使用的永远是当前最新的参数</param>
        /// <param name="onStartLoading">列表开始加载时，form是当前页</param>
        /// <param name="onEndLoading">列表加载完成后，form是当前页,主要用于加载状态改变是在界面上的一些状态改变，例如：显示加载中、显示加载完成</param>
        /// <param name="onStartBannerLoading">banner开始加载时，form是当前页</param>
        /// <param name="onEndBannerLoading">banner加载完成后，form是当前页,主要用于加载状态改变是在界面上的一些状态改变，例如：显示加载中、显示加载完成</param>
        /// <param name="onError">数据加载发生异常时，from是当前页，主要用于显示异常</param>
        public IncrementalLoadingCollection(int itemsPerPage = 20,
            Func<object> parameterGetter = null,
            Func<int, Task> onStartLoading = null,
            Func<int, bool, Task> onEndLoading = null,
            Func<int, Task> onStartBannerLoading = null,
            Func<int, Task> onEndBannerLoading = null,
            Action<int, string> onError = null)
            : this(Activator.CreateInstance<TSource>(), itemsPerPage, parameterGetter, onStartLoading, onEndLoading, onStartBannerLoading, onEndBannerLoading, onError)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="source">数据集合源</param>
        /// <param name="itemsPerPage">每页请求数量</param>
        /// <param name="parameterGetter">一个参数获取器，准备每次都通过参数获取器获取请求参数以保证使用的永远是当前最新的参数</param>
        /// <param name="onStartLoading">列表开始加载时，form是当前页</param>
        /// <param name="onEndLoading">列表加载完成后，form是当前页,主要用于加载状态改变是在界面上的一些状态改变，例如：显示加载中、显示加载完成</param>
        /// <param name="onStartBannerLoading">banner开始加载时，form是当前页</param>
        /// <param name="onEndBannerLoading">banner加载完成后，form是当前页,主要用于加载状态改变是在界面上的一些状态改变，例如：显示加载中、显示加载完成</param>
        /// <param name="onError">数据加载发生异常时，from是当前页，主要用于显示异常</param>
        public IncrementalLoadingCollection(TSource source,
            int itemsPerPage = 20,
            Func<object> parameterGetter = null,
            Func<int, Task> onStartLoading = null,
            Func<int, bool, Task> onEndLoading = null,
            Func<int, Task> onStartBannerLoading = null,
            Func<int, Task> onEndBannerLoading = null,
            Action<int, string> onError = null)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            _source = source;
            _parameterGetter = parameterGetter;
            OnStartLoading = onStartLoading;
            OnEndLoading = onEndLoading;
            OnStartBannerLoading = onStartBannerLoading;
            OnEndBannerLoading = onEndBannerLoading;
            OnError = onError;

            _itemsPerPage = itemsPerPage;
            // Starts as true so that the first request, from the list control or from a refresh,
            // can load page 0.
            _hasMoreItems = true;
        }



        /// <summary>
        /// 加载更多数据项
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count)
        {
            // The count is passed on, but the private overload sizes every page by ItemsPerPage.
            return LoadMoreItemsAsync(count, new CancellationToken(false)).AsAsyncOperation();
        }

        /// <summary>
        /// One-slot gate shared by page and banner loads, so they run one after another. Each load
        /// releases it before its end callback and before any deferred refresh, because a refresh
        /// can start a new load that waits on this same gate.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// 刷新
        /// </summary>
        /// <returns>异步任务</returns>
        public Task RefreshAsync()
        {
            // During a load this only sets the flag and returns a completed task. The running load
            // performs the refresh when it ends.
            if (IsLoading)
            {

                _needRereshing = true;
            }
            else
            {
                var oldCount=  Count;
                this.Clear();
                CurrentPageIndex = 0;
                HasMoreItems = true;
                Total = 0;
                // The refresh starts page 0 itself only when the list was already empty. When
                // items were present, it just resets the state and leaves the next load to whoever
                // calls LoadMoreItemsAsync.
                if (oldCount==0)
                {
                    return this.LoadMoreItemsAsync(0).AsTask();
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 刷新banner
        /// </summary>
        /// <returns>异步任务</returns>
        public async Task RefreshBannerAsync()
        {
            // Unlike RefreshAsync, a banner refresh that arrives during a load is dropped rather
            // than deferred. Only a log entry records it.
            if (IsLoading)
            {
                Log.Information("InitBanner Waited");
                return;
            }
            Log.Information("InitBanner..");
            await LoadBanner();
        }

        /// <summary>
        /// 重试,此方法用于在重试时，如果正在加载，则放弃重试请求，等待当前请求完成
        /// </summary>
        /// <returns></returns>
        public Task RetryLoadMoreAsync()
        {
            if (!IsLoading)
            {
                // Re-enables loading after a failure set HasMoreItems to false. The page index was
                // not advanced, so the same page is requested again.
                HasMoreItems = true;
                return this.LoadMoreItemsAsync(0).AsTask();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 清除数据并停止加载
        /// </summary>
        ///<returns>异步任务</returns>
        public Task ClearAndStopLoadAsync()
        {
            // As with refresh, a clear requested during a load is deferred until that load ends.
            if (IsLoading)
            {
                _needClearing = true;
            }
            else
            {
                Clear();
                CurrentPageIndex = 0;
                // False stops further page requests until RefreshAsync or RetryLoadMoreAsync sets
                // it back to true.
                HasMoreItems = false;
            }
            return Task.CompletedTask;
        }


        /// <summary>
        /// Runs a banner step under the same semaphore as page loads. It fetches nothing itself: it
        /// sets IsLoading, calls OnStartBannerLoading with index 0, then OnEndBannerLoading, then
        /// replays any pending refresh or clear. Exceptions from the start callback are logged, not
        /// rethrown.
        /// </summary>
        private async Task LoadBanner()
        {
            await _semaphore.WaitAsync();
            int index = 0;

            // Set only when an exception escapes the inner catch block. It is rethrown after all
            // cleanup is done.
            Exception exc = null;
            try
            {
                try
                {
                    if (!_cancellationToken.IsCancellationRequested)
                    {
                        IsLoading = true;
                        if (OnStartBannerLoading != null)
                        {
                            await OnStartBannerLoading(index);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "LoadMoreItemsAsync Mutex Error");
                }
            }
            catch (Exception e)
            {
                exc = e;
            }

            // Release the semaphore so other tasks can continue
            _semaphore.Release();
            // Cleared after the release, so a deferred RefreshAsync below sees no load running and
            // executes instead of deferring again.
            IsLoading = false;
            if (OnEndBannerLoading != null)
            {
                await OnEndBannerLoading(index);
            }

            // 如果是刷新，则刷新完成后再刷新
            if (_needRereshing)
            {
                _needRereshing = false;
                await RefreshAsync();
            }
            else if (_needClearing)  // 如果需要清理会停止加载，则清理并停止加载
            {
                _needClearing = false;
                await ClearAndStopLoadAsync();
            }

            // If an exception occurred, capture the stack trace from the remote task and re-throw it
            if (exc != null)
            {
                // Rethrown only after the semaphore, IsLoading and the end callback are settled,
                // and the original stack trace is kept.
                ExceptionDispatchInfo.Capture(exc).Throw();
            }
        }


        /// <summary>
        /// Requests page CurrentPageIndex of size ItemsPerPage with the latest parameter, and a
        /// continuation advances the index on success. The continuation is tied to the token, so if
        /// the token is cancelled first the continuation task is cancelled. The await then throws
        /// OperationCanceledException, which the caller records as a failed load.
        /// </summary>
        protected virtual async Task<IncrementalResult<IType>> LoadDataAsync(CancellationToken cancellationToken)
        {
            var parameter = ParameterGetter?.Invoke();
            return await _source.GetPagedItemsAsync(CurrentPageIndex, ItemsPerPage, parameter, cancellationToken).ContinueWith(AdvancePageOnSuccess, cancellationToken);

        }

        private async Task<LoadMoreItemsResult> LoadMoreItemsAsync(uint itemCount, CancellationToken cancellationToken)
        {
            uint counter = 0;
            // Stored before waiting, so HasMoreItems reflects this call's token even while the
            // call is queued behind another load.
            _cancellationToken = cancellationToken;
            await _semaphore.WaitAsync();
            // Captured before the page index advances, so both callbacks receive the page being
            // loaded. For example, loading page 0 reports 0 even though CurrentPageIndex is 1
            // afterwards.
            int index = CurrentPageIndex;
            bool isSuccess = true;

            Exception exc = null;
            try
            {
                try
                {
                    if (!_cancellationToken.IsCancellationRequested)
                    {
                        IncrementalResult<IType> result = null;
                        try
                        {
                            // Wait for a single loader...
                            IsLoading = true;

                            if (OnStartLoading != null)
                            {
                                await OnStartLoading(index);
                            }

                            result = await LoadDataAsync(_cancellationToken);
                        }
                        catch (OperationCanceledException)
                        {
                            isSuccess = false;
                        }

                        // Null here comes from a cancelled load or from a source that returned no
                        // result. It is replaced by a failure result with the generic
                        // network-error code and localized message, so the error branch below
                        // handles it.
                        if (result == null)
                        {
                            result = new IncrementalResult<IType>()
                            {
                                IsSuccess = false,
                                ErrCode = Common.Net.ApiErrors.CODE_EXCEPTION_ERROR,
                                ErrMessage = Language.i18n.I18N.Current.NetworkError
                            };
                        }


                        // Items are added and state is updated only for a successful result whose
                        // token is still uncancelled.
                        if (!_cancellationToken.IsCancellationRequested && result.IsSuccess)
                        {
                            counter = (uint)result.Count();

                            if (counter > 0)
                            {
                                // Notify of the collected items
                                foreach (var item in result.Data)
                                {
                                    Add(item);
                                }
                            }
                            // More items are expected only when the page held more than half of
                            // ItemsPerPage. With 20 per page, 11 items keep loading and 10 or
                            // fewer stop. With 21 per page, integer division gives 10, so 11 is
                            // again the minimum.
                            HasMoreItems = counter > ItemsPerPage / 2;
                            Total = result.Total;
                        }
                        else
                        {
                            isSuccess = false;
                            // A failure is reported through OnError and turns off further
                            // automatic loading until RetryLoadMoreAsync or RefreshAsync turns it
                            // back on.
                            OnError?.Invoke(result.ErrCode, result.ErrMessage);
                            HasMoreItems = false;
                        }
                        result = null;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the callbacks or the source land here, including the
                    // AggregateException rethrown by AdvancePageOnSuccess for a faulted page task.
                    // They are reported with the generic network-error message.
                    Log.Error(e, "LoadMoreItemsAsync Mutex Error");
                    isSuccess = false;
                    OnError?.Invoke(Common.Net.ApiErrors.CODE_EXCEPTION_ERROR, Language.i18n.I18N.Current.NetworkError);
                    HasMoreItems = false;
                }
            }
            catch (Exception e)
            {
                // Reached only when the inner catch block itself throws, for example inside
                // OnError.
                exc = e;
            }
            // Release the semaphore so other tasks can continue
            _semaphore.Release();
            IsLoading = false;

            // OnEndLoading receives false for cancellation, failed results and exceptions alike.
            if (OnEndLoading != null)
            {
                await OnEndLoading(index, isSuccess);
            }

            // 如果是刷新，则刷新完成后再刷新
            if (_needRereshing)
            {
                _needRereshing = false;
                // Runs now that IsLoading is false, so RefreshAsync clears the list instead of
                // setting the flag again.
                await RefreshAsync();
            }
            else if (_needClearing)  // 如果需要清理会停止加载，则清理并停止加载
            {
                _needClearing = false;
                await ClearAndStopLoadAsync();
            }

            // If an exception occurred, capture the stack trace from the remote task and re-throw it
            if (exc != null)
            {
                ExceptionDispatchInfo.Capture(exc).Throw();
            }

            // Count is the number of items added, and 0 on any failure.
            return new LoadMoreItemsResult
            {
                Count = counter
            };
        }

        /// <summary>
        /// Continuation for the source task. A faulted task rethrows its AggregateException so the
        /// load fails. A completed task raises CurrentPageIndex by one only when its result reports
        /// success. For a cancelled task, reading Result throws.
        /// </summary>
        private IncrementalResult<IType> AdvancePageOnSuccess(Task<IncrementalResult<IType>> t)
        {
            if (t.IsFaulted)
            {
                throw t.Exception;
            }
            else if (t.IsCompletedSuccessfully)
            {
                var result = t.Result;
                // 数据加载成功后+1
                if (result.IsSuccess)
                {
                    CurrentPageIndex++;
                }

                return result;
            }

            return t.Result;
        }
    }
}
