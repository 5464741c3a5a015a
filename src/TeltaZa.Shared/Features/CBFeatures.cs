/*
 * String names identifying features, so callers avoid repeating literals.
 */
namespace TeltaZa.Shared.Features
{
    public static class CBFeatures
    {
        public const string AddressValidation = "AddressValidation";
    }
}
