namespace Common.Consts;

/// <summary>
/// Pause rule chosen in the settings (focus, full screen, audio, battery), stored as int. Only the
/// member the parts name is declared; the other settings numbers are not in the repository.
/// </summary>
public enum AppRulesEnum
{
    MediumScreenPause = 1,
}
