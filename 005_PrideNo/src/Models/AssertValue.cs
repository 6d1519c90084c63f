namespace PrideNo.Models
{
    /// <summary>A reported value, sent as an object wrapping it.</summary>
    public class AssertValue<T>
    {
        public AssertValue(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
