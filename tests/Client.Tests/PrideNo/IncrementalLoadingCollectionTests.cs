/*
 * Drives IncrementalLoadingCollection with an in-memory PagedSource. Its Page function decides
 * each page's result, and it records the index, size and parameter of every call. The tests check
 * paging from page 0, that paging stops when a page comes back half full or less, that failed or
 * throwing pages are reported through onError, and that RetryLoadMoreAsync loads again after a
 * failure.
 */
using PrideNo.Helpers;
using Xunit;

namespace Client.Tests.PrideNo;

public class IncrementalLoadingCollectionTests
{
    private sealed class PagedSource : IIncrementalSource<int>
    {
        public List<(int Page, int Size, object Param)> Calls { get; } = new();
        public Func<int, IncrementalResult<int>> Page { get; set; }

        public Task<IncrementalResult<int>> GetPagedItemsAsync(int pageIndex, int pageSize, object paramter, CancellationToken cancellationToken = default)
        {
            Calls.Add((pageIndex, pageSize, paramter));
            return Task.FromResult(Page(pageIndex));
        }
    }

    private static IncrementalResult<int> Items(int from, int count, int total)
        => new() { IsSuccess = true, Data = Enumerable.Range(from, count), Total = total };

    [Fact]
    public async Task Refresh_LoadsFirstPage_AndMorePagesWhileAPageIsOverHalfFull()
    {
        // Page 0 returns 10 of 25 items; every later page returns 5 items starting at 100.
        var source = new PagedSource { Page = p => p == 0 ? Items(0, 10, 25) : Items(100, 5, 25) };
        var ends = new List<(int, bool)>();
        var collection = new IncrementalLoadingCollection<PagedSource, int>(source, itemsPerPage: 10,
            parameterGetter: () => "query", onEndLoading: (page, ok) => { ends.Add((page, ok)); return Task.CompletedTask; });

        await collection.RefreshAsync();
        Assert.Equal(10, collection.Count);
        Assert.Equal(25, collection.Total);
        // The first page was full (10 of 10, over half a page), so more is expected.
        Assert.True(collection.HasMoreItems);

        await collection.LoadMoreItemsAsync(0).AsTask();
        Assert.Equal(15, collection.Count);
        Assert.False(collection.HasMoreItems); // 5 items is not more than half of a page of 10
        // Pages are numbered from 0, and every call passes itemsPerPage and the parameterGetter
        // result.
        Assert.Equal(new[] { (0, 10, (object)"query"), (1, 10, (object)"query") }, source.Calls);
        // onEndLoading ran once for each page loaded: once for the refresh and once for the
        // load-more.
        Assert.Equal(2, ends.Count);
    }

    [Fact]
    public async Task FailedPage_ReportsTheError_StopsPaging_AndRetryLoadsAgain()
    {
        var fail = true;
        // The lambda captures fail, so setting it to false later changes what the same source
        // returns.
        var source = new PagedSource { Page = p => fail ? new IncrementalResult<int> { IsSuccess = false, ErrCode = 7, ErrMessage = "boom" } : Items(0, 10, 10) };
        var errors = new List<(int, string)>();
        var collection = new IncrementalLoadingCollection<PagedSource, int>(source, itemsPerPage: 10, onError: (code, msg) => errors.Add((code, msg)));

        await collection.RefreshAsync();
        Assert.Empty(collection);
        // A failed page stops paging, so HasMoreItems stays false until a retry.
        Assert.False(collection.HasMoreItems);
        Assert.Equal(7, Assert.Single(errors).Item1);

        fail = false;
        // RetryLoadMoreAsync loads again even though HasMoreItems was false; the source now
        // returns a full page of 10.
        await collection.RetryLoadMoreAsync();
        Assert.Equal(10, collection.Count);

        // A source that throws is a failed page too, so the view stops asking for it.
        source.Page = _ => throw new InvalidOperationException("down");
        errors.Clear();
        await collection.LoadMoreItemsAsync(0).AsTask();
        // An exception from the source is reported with ApiErrors.CODE_EXCEPTION_ERROR, since the
        // source gave no code of its own.
        Assert.Equal(global::Common.Net.ApiErrors.CODE_EXCEPTION_ERROR, Assert.Single(errors).Item1);
        Assert.False(collection.HasMoreItems);
    }
}
