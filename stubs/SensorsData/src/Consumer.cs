// Stand-in for the Sensors Analytics .NET SDK consumers: LoggingConsumer writes each message as
// one JSON line to a local file (<logPath>/<prefix>.<yyyy-MM-dd>); nothing is sent anywhere.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace SensorsData.Analytics
{
    public interface IConsumer
    {
        void Send(Dictionary<string, object> message);

        void Flush();
    }

    public class LoggingConsumer : IConsumer
    {
        private readonly string logPath;
        private readonly string prefix;
        private readonly List<string> buffer = new List<string>();

        public LoggingConsumer(string logPath, string prefix)
        {
            this.logPath = logPath;
            this.prefix = prefix;
        }

        public void Send(Dictionary<string, object> message)
        {
            lock (buffer)
            {
                buffer.Add(JsonSerializer.Serialize(message));
            }
        }

        public void Flush()
        {
            lock (buffer)
            {
                if (buffer.Count == 0)
                {
                    return;
                }
                Directory.CreateDirectory(logPath);
                File.AppendAllLines(Path.Combine(logPath, prefix + "." + DateTime.Now.ToString("yyyy-MM-dd")), buffer);
                buffer.Clear();
            }
        }
    }
}
