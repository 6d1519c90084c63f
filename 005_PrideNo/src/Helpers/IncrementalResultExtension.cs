/*
 * Helpers for IncrementalResult: item-count and emptiness checks that tolerate null, one of which
 * the loading collection uses to size each page, and a conversion that wraps an API response as a
 * page result.
 */
using Common.Net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrideNo.Helpers
{
    public static class IncrementalResultExtension
    {
        /// <summary>
        /// 数据为空时返回true
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool IsEmpty<TSource>(this IncrementalResult<TSource> source)
        {
            // A null result, null Data and an empty sequence all count as empty.
            return source == null || source.Data == null || source.Data.Count() == 0;
        }

        /// <summary>
        /// 数量
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static int Count<TSource>(this IncrementalResult<TSource> source)
        {
            // A null result or null Data gives 0 instead of throwing, so a failed page can be
            // counted without a separate null check.
            if (source == null || source.Data == null)
            {
                return 0;
            }

            return source.Data.Count();
        }

        /// <summary>
        /// API请求响应转IncrementalResult，以便数据加载使用
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TTarget"></typeparam>
        /// <param name="source"></param>
        /// <param name="convert"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public static IncrementalResult<TTarget> ToIncrementalResult<TSource, TTarget>(this ApiResponse<TSource> source, Func<TSource, IEnumerable<TTarget>> convert, int total)
        {
            // The success flag and error fields are copied even when the response carries no data.
            var result = new IncrementalResult<TTarget>()
            {
                IsSuccess = source.IsSuccess,
                ErrCode = source.ErrCode,
                ErrMessage = source.ErrMsg
            };
            // Data and Total are set only when the response has data. The total comes from the
            // caller rather than the response, and when Data is null both are left unset.
            if (source.Data != null)
            {
                result.Data = convert(source.Data);
                result.Total = total;
            }
            return result;
        }
    }
}
