namespace Common.Interface;

/// <summary>
/// Config.Net settings interface over the environment choice file (non-production builds).
/// </summary>
public interface IEnviromentRecords
{
    string SelectedEnv { get; set; }
    string CustomLogicApi { get; set; }
    string CustomLogicPush { get; set; }
    string CustomVirtualHost { get; set; }
}
