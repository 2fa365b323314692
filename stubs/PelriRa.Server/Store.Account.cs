// Part of the stand-in for the missing backend: the verification codes of the forgot-password job.
// They live only while the server runs; seed.json has none.
using System.Text.Json.Serialization;

namespace PelriRa.Server;

public partial class Store
{
    /// <summary>
    /// The last code sent to each email (case-insensitive), with its expiry and whether it was
    /// checked.
    /// </summary>
    [JsonIgnore]
    public Dictionary<string, VerificationCode> VerificationCodes { get; } = new(StringComparer.OrdinalIgnoreCase);
}

public class VerificationCode
{
    public string Code { get; set; }
    public DateTime Expires { get; set; }
    public bool Verified { get; set; }
}
