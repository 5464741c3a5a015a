/*
 * Form for requesting a program for an account. Data-annotation validation requires the sales rep,
 * the account and a non-empty RequestedBy. It also carries end-user and contact details, styles,
 * comments and a discount.
 */
using System.ComponentModel.DataAnnotations;
using TeltaZa.Shared.Models.Account;

namespace TeltaZa.Shared.Models.MiscForms;

public class ProgramRequest
{
    [Required]
    public RepAccount? SalesRep{ get; set; }

    [Required]
    public SAPAccount? SAPAccount{ get; set; }

    public bool IsNewProgram { get; set; }

	/// <summary>
	/// The static field is set when the type is initialized, before any instance, so this starts at
	/// 3.0.
	/// </summary>
	private decimal _discount = _newProgramDiscount;

    /// <summary>
    /// A new program always reads as 3.0, whatever was set. A set value is kept, though, and shows
    /// once IsNewProgram is false. For example, after setting 5, it reads 3.0 while new and 5
    /// otherwise.
    /// </summary>
    public decimal Discount
    { 
        get{
            if(IsNewProgram)
            {
                return _newProgramDiscount;
            }
            else
            {
                return _discount;
            }

        }
        set{
            _discount = value;
        }
    }

    [Required]
    public string RequestedBy { get; set; } = string.Empty;

    public string EndUserName { get; set; } = string.Empty;
    
    public string ContactName { get; set; } = string.Empty;

    public string ContactPhone { get; set; } = string.Empty;

    public string ContactEmail { get; set; } = string.Empty;
    
    public List<string> Styles { get; set; } = new();

    public string Comments { get; set; } = string.Empty;

    private static readonly decimal _newProgramDiscount = 3.0M;
}
