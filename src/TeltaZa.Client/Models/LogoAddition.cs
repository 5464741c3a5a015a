using System.Text.Json.Serialization;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.Logos;

namespace TeltaZa.Client.Models;

/// <summary>
/// One logo added at cart level; AdditionType tells which of the three forms holds it. Kept in
/// the cart header as JSON.
/// </summary>
public class LogoAddition
{
    public LogoAdditionType AdditionType { get; set; }
    public LineLogo AccountBoundLogo { get; set; } = new();
    public LogoDevelopmentForm NewLogoDevelopment { get; set; } = new();
    public LogoLinkForm LogoLinkForm { get; set; } = new();

    /// <summary>Set by the form editing this addition; not stored.</summary>
    [JsonIgnore]
    public Func<bool>? ValidateForm { get; set; }
}
