/*
 * Holds the order_id, status, recharge_type and recharge_id keys of a push payload as strings when
 * Newtonsoft.Json deserializes it.
 */
using Newtonsoft.Json;

namespace ElbeLix.Net.Push
{
    public class OrderPaidData
    {
        [JsonProperty(PropertyName = "order_id")]
        public string OrderId;
        [JsonProperty(PropertyName = "status")]
        public string Status;
        [JsonProperty(PropertyName = "recharge_type")]
        public string RechargeType;
        [JsonProperty(PropertyName = "recharge_id")]
        public string RechargeId;
    }
}
