// Namespaces imported by HttpDnsManager.cs next to 日志系统 (Name.cs); no type of theirs is used.
namespace 授权运行 { }
namespace 验证授权 { }
