/*
 * Carries a request outcome: a success flag, an error code and message, the returned items, and a
 * total count.
 */
using System.Collections.Generic;

namespace PrideNo.Helpers;

public class IncrementalResult<TSource>
{
    public bool IsSuccess { get; set; }

    public int ErrCode { get; set; }

    public string ErrMessage { get; set; }

    public IEnumerable<TSource> Data { get; set; }

    public int Total { get; set; }
}
