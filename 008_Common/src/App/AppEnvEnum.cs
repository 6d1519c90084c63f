namespace Common.App;

/// <summary>
/// Backend environments; the int value is the index the environment picker shows.
/// </summary>
public enum AppEnvEnum
{
    Release,
    Staging01,
    Staging02,
    Staging03,
    Develop,
    Preview,
    Custom,
}
