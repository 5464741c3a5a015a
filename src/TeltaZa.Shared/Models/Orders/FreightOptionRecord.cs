/*
 * Immutable freight option record whose properties are init-only, so values are set at
 * construction and changed copies come from with-expressions. SortOrder, NormalOnly, Disabled,
 * StartDay and LastDay are nullable and can stay unset, unlike UsePromoCode, which defaults to
 * false.
 */
namespace TeltaZa.Shared.Models.Orders;

public record FreightOptionRecord
{
    public int FreightOptionKey { get; init; }

    public string SAPShipVia { get; init; }

    public string MethodDays { get; init; }

    public int? SortOrder { get; init; }

    public string Description { get; init; }

    public string Company { get; init; }

    public string OptionType { get; init; }

    public string ShippingType { get; init; }

    public string OptionRulesKey { get; init; }

    public bool? NormalOnly { get; init; }

    public string SiteID { get; init; }

    public bool? Disabled { get; init; }

    public DateTime? StartDay { get; init; }

    public DateTime? LastDay { get; init; }

    public bool UsePromoCode { get; init; }

    public TeltaZa.Shared.Models.General.SiteInfo SiteInfo { get; init; }
}
