using Newtonsoft.Json;

namespace Common.Models
{
    /// <summary>The signed-in user's payment totals (written by PrideNo into the user info store).</summary>
    public class PaymentInfoResp
    {
        [JsonProperty("cumulative_order")]
        public int CumulativeOrder;

        [JsonProperty("cumulative_payment")]
        public int CumulativePayment;

        [JsonProperty("last_order_time")]
        public DateTime LastOrderTime;

        [JsonProperty("first_order_time")]
        public DateTime FirstOrderTime;
    }
}
