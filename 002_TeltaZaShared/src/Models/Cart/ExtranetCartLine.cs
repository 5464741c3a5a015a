namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// One size of one cart display at one plant.
/// </summary>
public class ExtranetCartLine
{
    public string? Plant { get; set; }
}
