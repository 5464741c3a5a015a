/*
 * Row keyed by AccessListKey that ties an account ID to its base account number, other account
 * numbers, a company name and a PO box code. It also holds a postal address in three lines with
 * city, state or province, postal code and country code.
 */
using System.ComponentModel.DataAnnotations;

namespace TeltaZa.Shared.Models.MyItems;

public class SAPExrtanetsFullAccountAccessList
{
    [Key]
    public int AccessListKey { get; set; }
    public int AccountID { get; set; }
    public string? BaseAccountNumber {get; set;}
    public string? SAPAccountNumber {get; set;}
    public string? ParagonAccount { get; set; }
    public string? COName { get; set; }
    public string? POBoxCode { get; set; }
    public string? Address1 { get; set; }
    public string? Address2 { get; set; }
    public string? Address3 { get; set; }
    public string? City { get; set; }
    public string? StateProvince { get; set; }
    public string? PostalCode { get; set; }
    public string? CountryCode { get; set; }
}
