namespace TeltaZa.Shared.Models.General;

/// <summary>
/// Outcome of an API call: whether it succeeded and a message for the user.
/// </summary>
public class ApiResponse
{
    public bool Success { get; set; }
    public string? Message { get; set; }
}
