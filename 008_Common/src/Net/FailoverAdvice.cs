namespace Common.Net
{
    /// <summary>
    /// <b>故障转移建议</b>
    /// </summary>
    public record FailoverAdvice(string Url, string Domain, int DomainIndex, bool UseHttpDns);
}
