/*
 * Asynchronously fetches one page by index and size, with an extra object argument and optional
 * cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace PrideNo.Helpers;

public interface IIncrementalSource<TSource>
{
  Task<IncrementalResult<TSource>> GetPagedItemsAsync(
    int pageIndex,
    int pageSize,
    object paramter,
    CancellationToken cancellationToken = default);
}
