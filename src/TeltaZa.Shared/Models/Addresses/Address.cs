namespace TeltaZa.Shared.Models.Addresses;

/// <summary>
/// A ship-to address. Two addresses are the same when their ToString texts match.
/// </summary>
public class Address
{
    public decimal AddressId { get; set; }
    public string? AccountId { get; set; }
    public string? NameOne { get; set; }
    public string? NameTwo { get; set; }
    public string? AddressOne { get; set; }
    public string? AddressTwo { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
    public string? Zip { get; set; }
    public string? Country { get; set; }
    /// <summary>Address classification: "C" commercial, "R" residential, "U" unknown.</summary>
    public string? Classification { get; set; }
    public bool Verified { get; set; }
    public bool? IsDrop { get; set; }
    public bool? IsShareShip { get; set; }
    public bool IsSAPAddress { get; set; }

    public bool IsNullOrEmpty() =>
        string.IsNullOrWhiteSpace(NameOne) && string.IsNullOrWhiteSpace(AddressOne) &&
        string.IsNullOrWhiteSpace(City) && string.IsNullOrWhiteSpace(Zip);

    public override string ToString() =>
        string.Join(", ", new[] { NameOne, NameTwo, AddressOne, AddressTwo, City, State, Zip, Country }.Where(x => !string.IsNullOrWhiteSpace(x)));

    /// <summary>The address text without the names, to tell whether the address itself changed.</summary>
    public string ToNoNameString() =>
        string.Join(", ", new[] { AddressOne, AddressTwo, City, State, Zip, Country }.Where(x => !string.IsNullOrWhiteSpace(x)));
}
