/*
 * Holds one order's header: dates, totals, quantity sums, customer and invoice fields, and bill-to
 * and ship-to addresses. Each date has a NotMapped string that formats it with ToShortDateString
 * in the current culture, so the text changes with the culture, and an unset date shows the date
 * of DateTime.MinValue. NotMapped members are left out of data annotation mapping and must be
 * filled by code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.OrderDetails.Models
{
    public class DetailHeader
    {
        public string OrderNum { get; set; }
        public string SalesDocType { get; set; }
        /// <summary>
        /// SearchOrder, SearchSoldTo and SearchShipTo are long here while OrderHeader keeps them as
        /// strings, so copying between the two needs a conversion.
        /// </summary>
        public long SearchOrder { get; set; }
        public DateTime EntryDate { get; set; }
        [NotMapped]
        public string EntryDateString
        {
            get { return EntryDate.ToShortDateString(); }
        }
        public decimal TotalUnits { get; set; }
        public DateTime StartShipDate { get; set; }
        [NotMapped]
        public string StartShipDateString
        {
            get { return StartShipDate.ToShortDateString(); }
        }
        public DateTime CloseShipDate { get; set; }
        [NotMapped]
        public string CloseShipDateString
        {
            get { return CloseShipDate.ToShortDateString(); }
        }
        public string PONumber { get; set; }
        public string SoldTo { get; set; }
        public long SearchSoldTo { get; set; }
        public string ShipTo { get; set; }
        public long SearchShipTo { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CustName { get; set; }
        public bool Hastracking { get; set; }
        /// <summary>
        /// These quantity sums are decimal, unlike the int totals on OrderItemDetail.
        /// </summary>
        public decimal OrderedQtySum { get; set; }
        public decimal InvoicedQtySum { get; set; }
        public decimal CancelledQtySum { get; set; }
        public decimal OpenQtySum { get; set; }
        public string InvoiceNum { get; set; }
        /// <summary>
        /// Nothing here fills this list from InvoiceNum; it stays null until code sets it.
        /// </summary>
        [NotMapped]
        public List<string> InvoiceNumbers { get; set; }
        public string Billto_Name1 { get; set; }
        public string Billto_Name2 { get; set; }
        public string Billto_Address1 { get; set; }
        public string Billto_Address2 { get; set; }
        public string Billto_Zipcode { get; set; }
        public string Billto_City { get; set; }
        public string Billto_Country { get; set; }
        public string Billto_State { get; set; }
        public string Shipto_Name1 { get; set; }
        public string Shipto_Name2 { get; set; }
        public string Shipto_Address1 { get; set; }
        public string Shipto_Address2 { get; set; }
        public string Shipto_Zipcode { get; set; }
        public string Shipto_City { get; set; }
        public string Shipto_Country { get; set; }
        public string Shipto_State { get; set; }
        [NotMapped]
        public bool LogosInDevelopment { get; set; }
    }
}
