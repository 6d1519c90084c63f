/*
 * Bridges JSON messages between C# and a page in the WebView. Incoming strings go through
 * NoticeJsMsg to MessageHandler. When responseId is set, the message resolves a pending C#
 * callback. Otherwise it goes to a handler: the built-in _messageHandlers first, then those the
 * page registered in _localMessageHandlers, with a reply closure when callbackId is set.
 * CallHandler stores its callback under a generated id and SendRequest runs a script on the UI
 * thread through IWebviewBridgeMsgHandler. HasJsHandler wraps one such round trip as a Task<bool>.
 */
using Common.Extensions;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElbeLix.Webview
{
    /// <summary>
    /// Wire format: Newtonsoft serializes these public fields under their exact names, so they must
    /// match the property names on the JS side.
    /// </summary>
    public class WebviewBridgeMessage
    {
        public string? data;
        public string? callbackId;
        public string? handlerName;
        public string? responseId;
        public string? responseData;
    }

    /// <summary>
    /// 实现类似ap105.bridge.js的功能，主要是为了在webview2中执行js代码时传递消息和回调
    /// </summary>
    public class WebviewBridgeMsgHandler : IBridgeDelegate
    {
        readonly IWebviewBridgeMsgHandler _handler;
        /// <summary>
        /// Built-in handlers added in the constructor; they are checked before
        /// _localMessageHandlers, so RegisterHandler cannot override them, and Release does not
        /// clear them.
        /// </summary>
        Dictionary<string, BridgeHandler?> _messageHandlers = [];
        /// <summary>
        /// Handlers added through RegisterHandler; a repeated name replaces the earlier entry.
        /// </summary>
        Dictionary<string, BridgeHandler?> _localMessageHandlers = [];
        /// <summary>
        /// Pending C# callbacks keyed by callbackId; each entry is removed when its response
        /// arrives.
        /// </summary>
        Dictionary<string, BridgeCallback?> _requestResponseHandlers = [];

        public WebviewBridgeMsgHandler(IWebviewBridgeMsgHandler handler)
        {
            _handler = handler;
            // The method group binds to the two-parameter overload, the one that matches
            // BridgeHandler.
            _messageHandlers.Add(Constants.Constants.kInitialRequest, KOnInitialRequest);
            KOnInitialRequest();
        }

        private void KOnInitialRequest()
        {
        }

        /// <summary>
        /// Treats the data as an id and replies with the cached text if that id is a name in either
        /// handler dictionary, otherwise with "404".
        /// </summary>
        private void KOnInitialRequest(string wallpaperId, BridgeCallback? callback)
        {
            if (_messageHandlers.ContainsKey(wallpaperId) || _localMessageHandlers.ContainsKey(wallpaperId))
            {
                callback?.Invoke("壁纸媒体已在本地缓存");
            }
            else
            {
                callback?.Invoke(@"404");
            }
        }

        public void NoticeJsMsg(string? message)
        {
            MessageHandler(message);
        }

        public void RegisterHandler(string handlerName, BridgeHandler? handler)
        {
            if (_localMessageHandlers.ContainsKey(handlerName))
            {
                Log.Error($"{handlerName}:注册的hanlder之前已经存在，会替换为新的hanlder");
            }
            Log.Debug($"js给c#注册了事件处理器:{handlerName}");
            // The indexer overwrites where Add would throw, which is what makes re-registration
            // replace the handler.
            _localMessageHandlers[handlerName] = handler;
        }

        public void Release()
        {
            // Dropping pending callbacks means a later response from the page for them is silently
            // ignored.
            _localMessageHandlers.Clear();
            _requestResponseHandlers.Clear();
        }

        public void CallHandler(string handlerName, string data, BridgeCallback? callback)
        {
            // Runs on the UI thread along with the dictionary access; an empty name is dropped and
            // its callback is never invoked.
            App.Current.RunInUIThread(() =>
            {
                if (handlerName.IsNullOrEmpty())
                {
                    return;
                }
                WebviewBridgeMessage? request = new() { handlerName = handlerName, data = data };
                if (callback != null)
                {
                    // Prefix plus a fresh GUID keeps ids unique, so Add does not collide with a
                    // pending entry.
                    request.callbackId = $"{Constants.Constants.kObjCCallbackPrefix}{Guid.NewGuid().ToString(Constants.Constants.kGuidFormat)}";
                    _requestResponseHandlers.Add(request.callbackId, callback);
                }
                SendRequest(request);
            });
        }

        void MessageHandler(string? invokeMessage)
        {
            Log.Debug($"js->c#:\n{invokeMessage}");
            try
            {
                // Malformed JSON or null input throws, which is caught below; the message is
                // logged and dropped.
                WebviewBridgeMessage? message = JsonConvert.DeserializeObject<WebviewBridgeMessage>(invokeMessage!);
                if (message == null)
                {
                    return;
                }
                if (!message!.responseId.IsNullOrEmpty())//如果responseId为空，则是js发送过来的消息（js -> dotnet），否则是js回复的消息（dotnet -> js）
                {
                    //如果responseId不为空，则是js回复的消息（dotnet -> js）
                    BridgeCallback _callback = _requestResponseHandlers.GetValueOrDefault(message.responseId!);//根据responseId获取回调handler
                    // An unknown or already-answered responseId is ignored; removing before
                    // invoking lets each callback run at most once.
                    if (_callback != null)
                    {
                        _requestResponseHandlers.Remove(message.responseId!);
                        _callback!(message!.responseData ?? string.Empty);
                    }
                }
                else
                {
                    //如果responseId为空，则是js发送过来的消息（js -> dotnet）
                    BridgeHandler? handler;
                    BridgeCallback? callback = null;

                    if (message!.callbackId != null) // js -> dotnet，如果callbackId不为空，则是js需要回调的消息(但是此处callback还没有被调用)
                    {
                        string callbackId = message!.callbackId!;//js发来的callbackId
                        // The closure captures the JS callbackId and sends it back as responseId
                        // so the page can resolve its own pending call.
                        callback = responseData =>
                        {
                            WebviewBridgeMessage? message = new() { responseId = callbackId, responseData = responseData };
                            SendRequest(message!);
                        };
                    }

                    if (_messageHandlers.TryGetValue(message.handlerName ?? string.Empty, out handler))//获取对应的处理器并执行
                    {
                        handler!(message.data ?? string.Empty, callback);
                    }
                    else if (_localMessageHandlers.TryGetValue(message.handlerName ?? string.Empty, out handler))//获取对应的处理器并执行
                    {
                        handler!(message.data ?? string.Empty, callback);
                    }
                    else
                    {
                        Log.Error($"因为js消息中的handlerName是非法的值，所以消息被忽略：\n{JsonConvert.SerializeObject(message)}");
                        // Fallback: avoid leaving the JS promise hanging
                        if (callback != null)
                        {
                            // Answering with an empty string still settles the caller on the JS
                            // side.
                            callback(string.Empty);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, $"js发来的消息的json反序列化失败");
            }
        }

        void SendRequest(WebviewBridgeMessage message)
        {
            App.Current.RunInUIThread(() =>
            {
                try
                {
                    string json = JsonConvert.SerializeObject(message);
                    Log.Debug($"c#->js:\n{json}");
                    // The JSON is serialized twice, once as the object and then as a JS string
                    // literal, so quotes are escaped; the WebViewJavascriptBridge guard makes the
                    // script do nothing if the page bridge is not loaded.
                    string script = $"window.WebViewJavascriptBridge && window.WebViewJavascriptBridge.onIosCsBridgeCallback({JsonConvert.SerializeObject(json)});";
                    _handler.RunJavaScript(script);
                }
                catch (Exception e)
                {
                    Log.Error(e, $"将要发给js的消息的json序列化失败");
                }
            });
        }

        public Task<bool> HasJsHandler(string handlerName)
        {
            // The argument binds to the state-object constructor parameter, not a result; the task
            // starts incomplete.
            TaskCompletionSource<bool> callback = new(false);
            CallHandler(Constants.Constants.kHasJsHandler, handlerName, c => 
            {
                // The task completes only when JS replies; if no reply ever arrives, it stays
                // pending.
                callback.SetResult(c.SafeBool(false));
            });
            return callback.Task;
        }
    }
}
