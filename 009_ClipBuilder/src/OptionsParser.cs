/*
 * Turns a command-line string array into an Options object in two stages. First a loop walks the
 * arguments, and each option except --dry-run and the help flags takes the next token as its
 * value. Then a validation stage picks exactly one input mode, checks the required options and
 * per-mode duration rules, and rejects non-positive sizes and rates. Every failure, including a
 * help request, is signalled by throwing CliArgumentException rather than returning. Describe
 * renders a parsed Options as aligned text, and Usage holds the help text printed on failure.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ClipBuilder;

/// <summary>
/// 纯静态命令行解析。无副作用（除了抛 <see cref="CliArgumentException"/>）。
/// </summary>
internal static class OptionsParser
{
    /// <summary>
    /// Parse starts from these defaults, so an omitted option keeps them; the Usage text repeats
    /// the same numbers, so a change here needs a matching edit there.
    /// </summary>
    public const int DefaultBitrate             = 8000;   // kbps
    public const int DefaultEndcardDuration     = 3;      // s
    public const int DefaultWatermarkX          = 40;     // px
    public const int DefaultWatermarkY          = 30;     // px
    public const int DefaultWatermarkWidth      = 120;    // px
    public const int DefaultWatermarkHeight     = 24;     // px

    public static Options Parse(string[] args)
    {
        string shm = null;
        string input = null;
        string image = null;
        // Zero doubles as "no window given", so an explicit --hwnd 0 counts as if the option were
        // absent.
        long hwnd = 0L;
        string endcard = null;
        string watermark = null;
        string output = null;
        // -1 marks "not given", which keeps it apart from an explicit 0 that the shm and image
        // checks below accept.
        int duration = -1;
        // Null means "auto" for fps, width and height; the positivity checks later only look at
        // values that were actually set.
        int? fps = null;
        int? width = null;
        int? height = null;
        int bitrate = DefaultBitrate;
        int endcardDuration = DefaultEndcardDuration;
        int watermarkX = DefaultWatermarkX;
        int watermarkY = DefaultWatermarkY;
        int watermarkWidth = DefaultWatermarkWidth;
        int watermarkHeight = DefaultWatermarkHeight;
        bool useHardware = false;
        bool dryRun = false;
        string cancelEvent = null;

        // Each case simply overwrites its variable, so a repeated option keeps its last value;
        // ReadValue moves index onto the consumed value, so the loop increment lands on the next
        // option.
        for (int index = 0; index < args.Length; index++)
        {
            string arg = args[index];
            switch (arg)
            {
                case "--shm":
                    shm = ReadValue(args, ref index, arg);
                    break;
                case "--input":
                    input = ReadValue(args, ref index, arg);
                    break;
                case "--image":
                    image = ReadValue(args, ref index, arg);
                    break;
                case "--hwnd":
                    string rawHwnd = ReadValue(args, ref index, arg);
                    // Hex needs the 0x prefix, which Convert.ToInt64 with base 16 accepts, e.g.
                    // "0x1A2B" gives 6699 and "6699" gives the same; a malformed number throws
                    // FormatException or OverflowException instead of CliArgumentException, so
                    // Main reports it with exit code 1.
                    hwnd = rawHwnd.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                        ? Convert.ToInt64(rawHwnd, 16)
                        : long.Parse(rawHwnd);
                    break;
                case "--endcard":
                    endcard = ReadValue(args, ref index, arg);
                    break;
                case "--watermark":
                    watermark = ReadValue(args, ref index, arg);
                    break;
                case "--out":
                    output = ReadValue(args, ref index, arg);
                    break;
                case "--duration":
                    duration = ReadInt(args, ref index, arg);
                    break;
                case "--fps":
                    fps = ReadInt(args, ref index, arg);
                    break;
                case "--width":
                    width = ReadInt(args, ref index, arg);
                    break;
                case "--height":
                    height = ReadInt(args, ref index, arg);
                    break;
                case "--bitrate":
                    bitrate = ReadInt(args, ref index, arg);
                    break;
                case "--endcard-duration":
                    endcardDuration = ReadInt(args, ref index, arg);
                    break;
                case "--watermark-x":
                    watermarkX = ReadInt(args, ref index, arg);
                    break;
                case "--watermark-y":
                    watermarkY = ReadInt(args, ref index, arg);
                    break;
                case "--watermark-w":
                    watermarkWidth = ReadInt(args, ref index, arg);
                    break;
                case "--watermark-h":
                    watermarkHeight = ReadInt(args, ref index, arg);
                    break;
                case "--hw":
                    // --hw takes an explicit on/off value rather than acting as a bare flag like
                    // --dry-run.
                    useHardware = ParseHwSwitch(ReadValue(args, ref index, arg));
                    break;
                case "--cancel-event":
                    cancelEvent = ReadValue(args, ref index, arg);
                    break;
                case "--dry-run":
                    dryRun = true;
                    break;
                case "--help":
                case "-h":
                    // Help is raised as an argument error so Main prints the usage text and exits
                    // with 2.
                    throw new CliArgumentException("usage requested");
                default:
                    // Any unmatched token, including a stray positional value, ends parsing here.
                    throw new CliArgumentException("unknown option " + arg);
            }
        }

        bool hasShm = !string.IsNullOrEmpty(shm);
        bool hasInput = !string.IsNullOrEmpty(input);
        bool hasImage = !string.IsNullOrEmpty(image);
        bool hasHwnd = hwnd != 0L;
        // Counts how many input modes were supplied, e.g. --shm plus --input gives 2 and is
        // rejected, none gives 0 and is rejected.
        int modeCount = (hasShm ? 1 : 0) + (hasInput ? 1 : 0) + (hasImage ? 1 : 0) + (hasHwnd ? 1 : 0);
        if (modeCount > 1)
            throw new CliArgumentException("--shm / --input / --image / --hwnd are mutually exclusive");
        if (modeCount == 0)
            throw new CliArgumentException("either --shm or --input or --image or --hwnd is required");

        InputMode mode;
        // The order of these tests does not matter, because exactly one of the flags can be true
        // at this point.
        if (hasShm)
            mode = InputMode.Shm;
        else if (hasInput)
            mode = InputMode.Input;
        else if (hasHwnd)
            mode = InputMode.Hwnd;
        else
            mode = InputMode.Image;

        if (string.IsNullOrEmpty(endcard))
            throw new CliArgumentException("missing required option --endcard");
        if (string.IsNullOrEmpty(output))
            throw new CliArgumentException("missing required option --out");

        // GetExtension keeps the dot, e.g. "end.PNG" gives ".PNG", which both sets match
        // case-insensitively; a path without an extension yields an empty string and is rejected.
        string endcardExt = Path.GetExtension(endcard);
        if (!EndcardJsonExt.Contains(endcardExt) && !ImageExt.Contains(endcardExt))
            throw new CliArgumentException("endcard must be .json or image (.png/.jpg/.jpeg/.bmp)");

        if (mode == InputMode.Image)
        {
            // The image extension is only checked in image mode, since image is otherwise null or
            // unused.
            string imageExt = Path.GetExtension(image);
            if (!ImageExt.Contains(imageExt))
                throw new CliArgumentException("image must be .png/.jpg/.jpeg/.bmp");
        }

        // Shm and image modes only reject a missing duration, so an explicit 0 passes for them.
        if (mode == InputMode.Shm && duration < 0)
            throw new CliArgumentException("missing required option --duration (required in --shm mode)");
        if (mode == InputMode.Image && duration < 0)
            throw new CliArgumentException("missing required option --duration (required in --image mode)");
        // The window mode has no end of stream, so without a positive duration it would capture nothing.
        if (mode == InputMode.Hwnd && duration <= 0)
            throw new CliArgumentException("missing required option --duration > 0 (required in --hwnd mode)");
        // The input mode turns a missing duration into 0.
        if (mode == InputMode.Input && duration < 0)
            duration = 0;

        // Only sizes, rates and durations must be positive; the watermark offsets are passed
        // through as given.
        if (bitrate <= 0)
            throw new CliArgumentException("--bitrate must be > 0");
        if (endcardDuration <= 0)
            throw new CliArgumentException("--endcard-duration must be > 0");
        if (fps.HasValue && fps.Value <= 0)
            throw new CliArgumentException("--fps must be > 0");
        if (width.HasValue && width.Value <= 0)
            throw new CliArgumentException("--width must be > 0");
        if (height.HasValue && height.Value <= 0)
            throw new CliArgumentException("--height must be > 0");
        if (watermarkWidth <= 0)
            throw new CliArgumentException("--watermark-w must be > 0");
        if (watermarkHeight <= 0)
            throw new CliArgumentException("--watermark-h must be > 0");

        return new Options(mode, shm, input, image, hwnd, endcard, watermark, output, duration,
            fps, width, height, bitrate, endcardDuration,
            watermarkX, watermarkY, watermarkWidth, watermarkHeight,
            useHardware, dryRun, cancelEvent);
    }

    /// <summary>
    /// Lower-casing first makes the match case-insensitive, so "ON" and "Off" are accepted.
    /// </summary>
    private static bool ParseHwSwitch(string raw)
    {
        switch (raw.ToLowerInvariant())
        {
            case "on":
                return true;
            case "off":
                return false;
            default:
                throw new CliArgumentException("--hw expects 'on' or 'off', got '" + raw + "'");
        }
    }

    /// <summary>
    /// Expects i to point at the option name; it fails if no token follows, and otherwise takes the
    /// next token whatever it is, so "--out --dry-run" stores "--dry-run" as the output path.
    /// </summary>
    private static string ReadValue(string[] args, ref int i, string name)
    {
        if (i + 1 >= args.Length)
            throw new CliArgumentException("option " + name + " requires a value");
        i++;
        return args[i];
    }

    private static int ReadInt(string[] args, ref int i, string name)
    {
        string raw = ReadValue(args, ref i, name);
        // TryParse rejects anything that is not a plain integer, e.g. "8k" or "2.5", and reports
        // the raw text back.
        if (!int.TryParse(raw, out int value))
            throw new CliArgumentException($"option {name} expects integer, got '{raw}'");
        return value;
    }

    /// <summary>
    /// Absent paths print as "(null)" or "(none)" and unset nullable sizes as "(auto)", so the
    /// output shows which values Parse left for later stages to decide.
    /// </summary>
    public static string Describe(Options o)
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine($"  mode             = {o.Mode}");
        sb.AppendLine($"  shm              = {o.ShmName ?? "(null)"}");
        sb.AppendLine($"  input            = {o.InputPath ?? "(null)"}");
        sb.AppendLine($"  image            = {o.ImagePath ?? "(null)"}");
        sb.AppendLine($"  endcard          = {o.EndcardPath}");
        sb.AppendLine($"  watermark        = {o.WatermarkPath ?? "(none)"}");
        sb.AppendLine($"  out              = {o.OutputPath}");
        sb.AppendLine($"  duration         = {o.Duration}");
        sb.AppendLine($"  fps              = {(o.Fps.HasValue ? o.Fps.GetValueOrDefault().ToString() : "(auto)")}");
        sb.AppendLine($"  width            = {(o.Width.HasValue ? o.Width.GetValueOrDefault().ToString() : "(auto)")}");
        sb.AppendLine($"  height           = {(o.Height.HasValue ? o.Height.GetValueOrDefault().ToString() : "(auto)")}");
        sb.AppendLine($"  bitrate          = {o.Bitrate} kbps");
        sb.AppendLine($"  endcard-duration = {o.EndcardDuration} s");
        sb.AppendLine($"  watermark-x      = {o.WatermarkX} px");
        sb.AppendLine($"  watermark-y      = {o.WatermarkY} px");
        sb.AppendLine($"  watermark-w      = {o.WatermarkWidth} px");
        sb.AppendLine($"  watermark-h      = {o.WatermarkHeight} px");
        sb.AppendLine($"  hw               = {(o.UseHardware ? "on" : "off")}");
        sb.AppendLine($"  cancel-event     = {o.CancelEventName ?? "(none)"}");
        sb.AppendLine($"  dry-run          = {o.DryRun}");
        return sb.ToString();
    }

    /// <summary>
    /// Lookups in both sets ignore case, so ".JPG" matches ".jpg"; being static readonly fields,
    /// they are initialised before Parse can use them.
    /// </summary>
    private static readonly HashSet<string> EndcardJsonExt =
        new(StringComparer.OrdinalIgnoreCase) { ".json" };

    private static readonly HashSet<string> ImageExt =
        new(StringComparer.OrdinalIgnoreCase) { ".png", ".jpg", ".jpeg", ".bmp" };

    /// <summary>
    /// This text is written to standard error by Main after each CliArgumentException, and its
    /// defaults mirror the constants above.
    /// </summary>
    public static readonly string Usage =
@"SolteBex.exe — EvsaRia 分享视频生成器

Usage:
  SolteBex.exe (--shm <name> --duration <sec>
                  | --input <path>
                  | --image <path> --duration <sec>
                  | --hwnd <handle> --duration <sec>) \
                  --endcard <path> [--watermark <path>] --out <path> \
                  [--fps N] [--width N] [--height N] [--bitrate kbps] \
                  [--endcard-duration sec] [--dry-run]

Input mode (mutually exclusive, exactly one):
  --shm <name>            Windows 命名共享内存基础名（不含 Global\ 前缀）
  --input <path>          已有 MP4 文件路径
  --image <path>          单张图片路径（PNG/JPG/JPEG/BMP），按 --duration 秒重复
  --hwnd <handle>         窗口句柄（十进制或 0x 十六进制），按 --duration 秒截取

Required:
  --endcard <path>        片尾描述（.json 走渲染器；.png/.jpg/.jpeg/.bmp 直接喂 movie filter）
  --out <path>            输出 mp4 路径

SHM / Image / Hwnd 模式必填:
  --duration <sec>        SHM=最大录制时长（0=仅靠 EOS）；Image=重复时长；Hwnd=截取时长（> 0）

Optional:
  --watermark <path>      水印 PNG，缺省则不叠
  --watermark-x N         水印左边距（px），默认 40
  --watermark-y N         水印上边距（px），默认 30
  --watermark-w N         水印宽度（px），默认 120
  --watermark-h N         水印高度（px），默认 24
  --fps N                 强制采样帧率（Image 默认 30）
  --width N --height N    画布尺寸：
                          · 都给 → 锁定尺寸，主路 scale+pad 适配（可能黑边）
                          · 只给一边 → 锁那一边，另一边按源比例算（无黑边等比缩放）
                          · 都缺 → SHM/Input 跟随源；Image 探测尺寸 cap 到 1920x1080
  --bitrate kbps          编码比特率（kbps），默认 8000
  --endcard-duration sec  片尾停留秒数，默认 3
  --hw {on|off}           h264_mf 硬件编码开关，默认 off（SW MFT，RDP/无 GPU 安全）。
                          上层应先用 'SolteBex.exe --probe-encoder' 探测后再传 on
  --cancel-event <name>   命名 Event（父进程创建）。父进程 Set 后本进程优雅取消：
                          跳出编码循环、删除未完成 output、以退出码 130 退出。
                          缺省则不支持优雅取消（仅靠父进程强杀）
  --dry-run               仅校验配置，不加载 native DLL，不创建输出";
}
