/*
 * Routes server push messages by operation name. The two game operations are parsed as raw JSON
 * and passed straight to GameAccountService. All other operations are deserialized into typed
 * payload objects: operation pushes go to PushNotificationService, and the remaining payloads are
 * sent to the UI thread and posted on the event bus. Parse failures are logged and dropped, except
 * in development, where they are rethrown.
 */
using Common.Extensions;
using Common.Models;
using Common.Utils;
using ElbeLix.Net.Push;
using Newtonsoft.Json.Linq;
using Serilog;
using System.Collections.Generic;

namespace ElbeLix.Services
{
    public class PushMessageHandleService
    {
        /// <summary>
        /// Picks the payload type by comparing op with six constants. An op that matches none of
        /// them falls through and returns null, the same as a parse failure, so callers cannot tell
        /// the two cases apart.
        /// </summary>
        private object HandlePushDataInternal(string op, string data)
        {
            try
            {
                if (op == PushOperations.ERROR)
                {
                    return data.JsonToObject<ErrorPushData>();
                }
                else if (op == PushOperations.RESULT)
                {
                    return data.JsonToObject<ResultPushData>();
                }
                else if (op == PushOperations.ORDER_PAID)
                {
                    return data.JsonToObject<OrderPaidData>();
                }
                else if (op == PushOperations.UPLOAD_LOG)
                {
                    return data.JsonToObject<UploadLogData>();
                }
                else if (op == PushOperations.STATIC_COVER_READY)
                {
                    return data.JsonToObject<StaticCoverData>();
                }
                else if (op == PushOperations.OPERATION_PUSH)
                {
                    return data.JsonToObject<OperationPushData>();
                }
            }
            catch (System.Exception e)
            {
                // In development the exception propagates out through HandleMessage. Otherwise it
                // is logged together with the raw data, and null is returned.
                if (Common.Utils.RuntimeUtils.IsDevelopment())
                {
                    throw e;
                }
                Log.Error(e, $"解析{op}的推送数据出错: {data}");
            }
            return null;
        }

        public void HandleMessage(string op,  string data)
        {
             if(op == PushOperations.GAME_BIND_RESULT)
            {
                try
                {
                    // Null or empty data becomes an empty object so that OnBindResult is still
                    // called. The ?. skips the call when the service cannot be resolved.
                    var obj = string.IsNullOrEmpty(data) ? new JObject() : JObject.Parse(data);
                    Log.Information("game data bind result {@json}", obj);
                    App.GetService<GameAccountService>()?.OnBindResult(obj);
                } catch (System.Exception e)
                {
                    Log.Error(e, "Error parsing game bind result data: {@data}", data);
                }
                return;
            }
             else if(op == PushOperations.GAME_DATA_CHANGED)
            {
                try
                {
                    var obj = string.IsNullOrEmpty(data) ? new JObject() : JObject.Parse(data);
                    Log.Information("game data changed {@json}", obj);
                    var gameData = ParseGameData(obj);
                    // The returned task is not awaited, so this catch covers only parsing and the
                    // synchronous start of the call.
                    App.GetService<GameAccountService>()?.OnDataChangedAsync(gameData);
                }
                catch (System.Exception e)
                {
                    Log.Error(e, "Error parsing game data changed: {@data}", data);
                }
                return;
            }
            // Reached only for operations other than the two game ones. A null result means the op
            // is unknown or the data could not be parsed, and the message is ignored.
            var pushData = HandlePushDataInternal(op, data);
            if (pushData == null)
            {
                return;
            }
            if (pushData is OperationPushData)
            {
                // Handled on the calling thread and never posted to the event bus.
                App.GetService<PushNotificationService>().HandleOperationPushMessageAsync(pushData as OperationPushData);
            }
            else
            {
                //发送到UI 线程处理
                App.Current.RunInUIThread(async () =>
                {
                    if(pushData is UploadLogData)
                    {
                        var upload = pushData as UploadLogData;
                        // Start and end arrive as timestamps in seconds and are converted before
                        // the upload. Because of the await, the event is posted only after the
                        // upload finishes.
                        var start = TimeUtils.FromTimeStampInS(upload.StartTime);
                        var end = TimeUtils.FromTimeStampInS(upload.EndTime);
                        await App.GetService<TraceReportService>().UploadUserLogsAsync(upload.UserId, start, end, upload.Token, upload.Url);
                    }
                    App.GetService<EventBusService>().PostEvent(pushData);
                });
            }
        }

        /// <summary>
        /// 解析 GameDataChanged 推送：{ "GameId": { "key": ["value1", "value2"] } }
        /// 返回字典 key=属性名, value=数组中的非空字符串列表
        /// </summary>
        private static IDictionary<string, IList<string>> ParseGameData(JObject obj)
        {
            var map = new Dictionary<string, IList<string>>();
            if (obj == null) return map;

            // Only the object under the "GameId" key is read. A missing key or a value that is not
            // an object yields an empty map.
            var payload = obj["GameId"] as JObject;
            if (payload == null) return map;

            foreach (var prop in payload.Properties())
            {
                var list = new List<string>();
                // A property whose value is not an array still gets an entry, with an empty list.
                // For example, {"GameId":{"a":["x",""],"b":1}} gives a=[x] and b=[].
                var array = prop.Value as JArray;
                if (array != null)
                {
                    foreach (var token in array)
                    {
                        var value = token?.ToString();
                        if (!string.IsNullOrEmpty(value))
                            list.Add(value);
                    }
                }
                map[prop.Name] = list;
            }

            return map;
        }
    }
}
