namespace ClipBuilder;

// SHM_PATH v3 最小自检：header 解析的核心分支。
// 任何失败 → 返回 1；全过 → 返回 0。
//
// 验证范围：
//   1. 合法 header（紧密 stride）         → 解析成功
//   2. 合法 header（padded stride）       → 解析成功，stride 取用户值
//   3. 非法 stride（小于紧密 stride）     → 解析失败
//   4. 缺字段                             → 解析失败

internal static class SelfTestRunner
{
    // 返回 0 = 全过，1 = 有失败
    public static int Run()
    {
        // Each Assert returns 0 or 1, so this sums to the number of failed cases out of four.
        int failures = 0;

        // 用例 1：合法 header，紧密 stride = width × 4
        failures += Assert("compact valid", () =>
        {
            var h = ShmReader.ParseHeader(MakeStat("32|1920|1080|RGBA8|7680|30"));
            return h is not null && h.Width == 1920 && h.Stride == 7680 && h.Fps == 30;
        });

        // 用例 2：合法 header，padded stride = 2048 像素 × 4
        failures += Assert("padded valid", () =>
        {
            var h = ShmReader.ParseHeader(MakeStat("32|1920|1080|RGBA8|8192|30"));
            return h is not null && h.Stride == 8192;
        });

        // 用例 3：stride < 紧密 stride → 拒绝
        failures += Assert("invalid stride", () =>
        {
            var h = ShmReader.ParseHeader(MakeStat("32|1920|1080|RGBA8|4096|30"));
            return h is null;
        });

        // 用例 4：缺字段 → 拒绝
        failures += Assert("missing fields", () =>
        {
            var h = ShmReader.ParseHeader(MakeStat("32|1920|1080"));
            return h is null;
        });

        Console.WriteLine(failures == 0
            ? "self-test PASSED (4/4)"
            : $"self-test FAILED ({failures} failures)");

        // Any single failure makes the process exit code 1.
        return failures > 0 ? 1 : 0;
    }

    private static int Assert(string name, Func<bool> condition)
    {
        bool ok;
        // An exception from the parser counts as a failure of that case only, so the remaining
        // cases still run.
        try { ok = condition(); }
        catch (Exception ex)
        {
            Console.WriteLine($"  [FAIL] {name}: {ex.Message}");
            return 1;
        }
        Console.WriteLine(ok ? $"  [PASS] {name}" : $"  [FAIL] {name}");
        return ok ? 0 : 1;
    }

    // 构造一个仅用于自检的 stat 缓冲区（4096 字节，文本 header + 换行）。
    private static byte[] MakeStat(string text)
    {
        // The header text plus newline must fit in these 4096 bytes. The rest stays zero after the
        // newline.
        var data = new byte[4096];
        var bytes = System.Text.Encoding.ASCII.GetBytes(text + "\n");
        Array.Copy(bytes, data, bytes.Length);
        return data;
    }
}
