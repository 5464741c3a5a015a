/*
 * Stores a royalty rate override for a logo; DisplayRate shows the rate as an offset from 1.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.Models.Pricing;

public class RoyaltyException
{
    public int    Id          { get; set; }
    public string Logo        { get; set; }
    public string Description { get; set; } = string.Empty;
    public decimal Rate { get; set; }
    [NotMapped]
    public decimal DisplayRate 
    { 
        // A Rate of 1.15 shows 0.15, and setting 0.15 stores 1.15; a Rate of 0 or less shows 0.
        get => (Rate > 0 ? Rate - 1 : 0);
        set => Rate = value + 1;
    }
}
