namespace TeltaZa.Shared.Models.General;

/// <summary>
/// An API response that carries a result value.
/// </summary>
public class ApiResponseResult<T> : ApiResponse
{
    public T? Result { get; set; }
}
