using Newtonsoft.Json;

namespace PrideNo.Net.Push
{
    /// <summary>
    /// Paid-order push; status, recharge type and recharge id are kept as raw strings with no
    /// mapping here.
    /// </summary>
    public class OrderPaidData
    {

        /// <summary>
        /// 订单Id
        /// </summary>
        [JsonProperty("order_id")]
        public string OrderId;

        /// <summary>
        /// 订单状态
        /// </summary>
        [JsonProperty("status")]
        public string Status;

        /// <summary>
        /// 内购类型
        /// </summary>
        [JsonProperty("recharge_type")]
        public string RechargeType;

        /// <summary>
        /// 内购ID
        /// </summary>
        [JsonProperty("recharge_id")]
        public string RechargeId;
    }
}
