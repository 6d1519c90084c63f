// Stand-in for the Sensors Analytics .NET SDK (SensorsData.Analytics), which NuGet does not serve.
// Only the members Common.Services.SensorsReporter calls. Events are handed to a local consumer;
// nothing is sent anywhere.
using System.Collections.Generic;

namespace SensorsData.Analytics
{
    public class SensorsAnalytics
    {
        private readonly IConsumer consumer;

        public SensorsAnalytics(IConsumer consumer)
        {
            this.consumer = consumer;
        }

        public void Track(string distinctId, string eventName, Dictionary<string, object> properties)
        {
            AddEvent(distinctId, "track", eventName, properties);
        }

        public void ProfileSet(string distinctId, Dictionary<string, object> properties)
        {
            AddEvent(distinctId, "profile_set", null, properties);
        }

        public void Flush()
        {
            consumer.Flush();
        }

        private void AddEvent(string distinctId, string type, string eventName, Dictionary<string, object> properties)
        {
            var evt = new Dictionary<string, object>
            {
                { "type", type },
                { "time", DateTimeOffset.Now.ToUnixTimeMilliseconds() },
                { "distinct_id", distinctId },
                { "properties", properties != null ? new Dictionary<string, object>(properties) : new Dictionary<string, object>() }
            };
            if (eventName != null)
            {
                evt.Add("event", eventName);
            }
            consumer.Send(evt);
        }
    }
}
