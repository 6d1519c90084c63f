/*
 * Groups every setting for one run into a single positional record that compares by value;
 * nullable members such as Fps, Width and Height may be left null.
 */
namespace ClipBuilder;

internal sealed record Options(
    InputMode Mode,
    string? ShmName,
    string? InputPath,
    string? ImagePath,
    long HwndValue,
    string? EndcardPath,
    string? WatermarkPath,
    string OutputPath,
    int Duration,
    int? Fps,
    int? Width,
    int? Height,
    int Bitrate,
    int EndcardDuration,
    int WatermarkX,
    int WatermarkY,
    int WatermarkWidth,
    int WatermarkHeight,
    bool UseHardware,
    bool DryRun,
    string? CancelEventName);
