namespace TeltaZa.Shared.Models
{
    /// <summary>
    /// Availability filter of the product search; Noset applies no filter.
    /// </summary>
    public enum ProductAvailability
    {
        Noset,
        All,
        Availabile
    }
}
