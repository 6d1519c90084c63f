namespace Common.Helpers;

/// <summary>
/// Names of the per-user JSON files in the config folder.
/// </summary>
public static class C
{
    public const string BehaviorRecordsJson = "behavior_records.json";
    public const string UserInfoJson = "user_info.json";
}
