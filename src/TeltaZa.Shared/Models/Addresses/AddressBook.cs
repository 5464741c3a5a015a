namespace TeltaZa.Shared.Models.Addresses;

/// <summary>
/// A named list of shared addresses.
/// </summary>
public class AddressBook
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
}
