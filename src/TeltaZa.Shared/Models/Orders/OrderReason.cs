/*
 * Defines an order reason with its rule flags, bucket limit, validity dates, and the customer
 * groups, customer types, sales orgs and menu user types it applies to, along with a
 * FluentValidation validator. The validator checks only that OrderReasonNumber and Description are
 * filled in; the flags, limit and dates are not validated here.
 */
using System;
using System.Collections.Generic;
using FluentValidation;

namespace TeltaZa.Shared.Models.Orders;
public class OrderReason
{
    public int    Id                { get; set; }
    public string OrderReasonNumber { get; set; }
    public string Description       { get; set; }
    public string RulesDescription    { get; set; } = string.Empty;
    public string AllowedProductTypes { get; set; } = string.Empty;

    public bool UseClassicClubOnlyRule        { get; set; }
    public bool UseNonClassicClubOnlyRule     { get; set; }
    public bool UseStyleColorBucketLimitRule  { get; set; }
    public bool UsePromoCode       { get; set; }

    public int StyleColorBucketLimit { get; set; }

    public DateTime? ValidOnDate   { get; set; }
    public DateTime? ExpiresOnDate { get; set; }

    /// <summary>
    /// Each list starts empty, so callers can add to it without a null check.
    /// </summary>
    public virtual List<int>    CustomerGroups { get; set; } = new List<int>();
    public virtual List<int>    CustomerTypes  { get; set; } = new List<int>();
    public virtual List<string> SalesOrgs      { get; set; } = new List<string>();
    public virtual List<int>    MenuUserTypes  { get; set; } = new List<int>();
}

public class OrderReasonValidator : AbstractValidator<OrderReason>
{
    public OrderReasonValidator()
    {
        // NotEmpty fails on null, empty and whitespace-only strings.
        RuleFor(x => x.OrderReasonNumber).NotEmpty().WithMessage("Please enter an order reason.");
        RuleFor(x => x.Description).NotEmpty()      .WithMessage("Please enter a description.");
    }
}
