using FluentValidation;

namespace TeltaZa.Shared.Models.Addresses
{
    /// <summary>
    /// A country and its selectable states, used for address pick lists.
    /// </summary>
    public class Country
    {
        public string CountryName { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add states without a null check.
        /// </summary>
        public List<State> States { get; set; } = new List<State>();
    }

    public class State
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    //The value of this property is entered, updated, or maintained by designated account administrators.  It
    //defines the bill to/ship to addresses allowed by an account holder.  If ShipTo is null, then the default ship to
    //followed by the default bill to  will be used for the account.  Can also contain multiple addresses seperated by a
    //semi-colon. Designated accounts, administrators and/or account holders can enter change the content of this property.
    public class ShareshipDefault
    {
        public int Id { get; set; } //PK
        public string ShipTo { get; set; } //If ShipTo is null, then the default ship to followed by the default bill to  will
        //*           be used for the account.
        public decimal AddressId { get; set; } //*           default ship to address ID. 
        //*ADDRESSID NOT IN USE*        This property is not used at this time.
        public DateTime DateModified { get; set; } //*           Date this record was last updated 
    }

    public class ShipAcctValidator : AbstractValidator<ShipAcct>
    {
        public ShipAcctValidator()
        {
            //Account Number Validation
            RuleFor(x => x.AccountNumber).NotEmpty().WithMessage("Please enter a third-party shipping account number.");
            // FedEx rules apply to both "FDX" and "FEDEX"; the shipper codes must match exactly,
            // so lower-case codes skip every carrier rule.
            RuleFor(x => x.AccountNumber).Matches(@"^(\d{9})$").When(x => x.Shipper == "FDX" || x.Shipper == "FEDEX").WithMessage("Please enter a valid FedEx account number.");
            // This rule and the pattern above it both run, so an 8-digit FedEx number reports two
            // messages.
            RuleFor(x => x.AccountNumber).Length(9).When(x => x.Shipper == "FDX" || x.Shipper == "FEDEX").WithMessage("A FEDEX account number must be 9 digits in length.");
            // UPS numbers may mix letters and digits, unlike the FedEx and Purolator numbers.
            RuleFor(x => x.AccountNumber).Matches(@"^([0-9A-Za-z]{6})$").When(x => x.Shipper == "UPS").WithMessage("Please enter a valid UPS account number.");
            RuleFor(x => x.AccountNumber).Length(6).When(x => x.Shipper == "UPS").WithMessage("A UPS account number must be 6 characters in length.");
            // Purolator numbers are digits only, exactly 7 of them.
            RuleFor(x => x.AccountNumber).Matches(@"^([0-9]{7})$").When(x => x.Shipper == "PUR").WithMessage("Please enter a valid Purolator account number.");
            RuleFor(x => x.AccountNumber).Length(7).When(x => x.Shipper == "PUR").WithMessage("A Purolator account number must be 7 digits in length.");

            //Shipper Validation
            RuleFor(x => x.Shipper).NotEmpty().WithMessage("Please select a shipper.");

            //Zip Code Validation
            RuleFor(x => x.Zip).NotEmpty().When(x => x.Shipper == "UPS" || x.Shipper == "PUR").WithMessage("Please provide a zip code for this account.");
            // US zip codes must be exactly five digits; ZIP+4 forms such as "12345-6789" fail.
            RuleFor(x => x.Zip).Matches(@"^(\d{5})$").When(x => x.Country == "US" && (x.Shipper == "PUR" || x.Shipper == "UPS")).WithMessage("Please provide a valid zip code.");
            // The code is upper-cased before matching, so "k1a 0b1" becomes "K1A 0B1" and passes.
            // The length of 6 or 7 allows one optional space. Zip checks run only for UPS and
            // Purolator, never for FedEx.
            RuleFor(x => x.Zip.ToUpperInvariant()).Length(6, 7).Matches(@"^(?!.*[DFIOQU])[A-VXY][0-9][A-Z]\s?[0-9][A-Z][0-9]$").When(x => x.Zip != null && x.Country == "CA" && (x.Shipper == "PUR" || x.Shipper == "UPS")).WithMessage("Please provide a valid zip code.");
        }
    }
}
