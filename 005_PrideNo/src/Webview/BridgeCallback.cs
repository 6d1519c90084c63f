/*
 * BridgeHandler receives a message string and a BridgeCallback that takes another string.
 */
namespace PrideNo.Webview;

public delegate void BridgeCallback(string message);
public delegate void BridgeHandler(string message, BridgeCallback callback);
