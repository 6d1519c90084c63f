/*
 * Nullable history fields: arrays of keywords and phones, plus categories stored as JSON text.
 */
namespace PrideNo.Models
{
    public interface IHistorySettings
    {
        string[]? Keywords           { get; set; }
        string[]? Phones      { get; set; } 
        string? CategoriesJson { get; set; }
    }
}
