/*
 * Stores a saved credit application: its ids, company name, creation time and the form text in
 * CreditObject. OptIn starts as true.
 */
using System;

namespace TeltaZa.Shared.Models.Credit
{
    public class CreditApp
    {
        public int Id { get; set; }
        public string? CreditAppID { get; set; }
        public string? CompanyName { get; set; }
        public string? CreditObject { get; set; }
        public DateTime Created { get; set; }
        public bool OptIn { get; set; } = true;

    }
}
