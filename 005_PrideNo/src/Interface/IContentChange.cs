/*
 * Lets a caller ask asynchronously whether the content has changed.
 */
using System.Threading.Tasks;

namespace PrideNo.Interface
{
    public interface IContentChange
    {
        Task<bool> IsContentChanged();
    }
}
