using System;
using System.Collections.Generic;
using TeltaZa.Shared;
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.OrderDetails.Models
{
    /// <summary>
    /// One row per sales document item. Quantities are decimal here but int in OrderItemDetail's
    /// tables, so moving them across needs an explicit conversion.
    /// </summary>
    [Serializable]
    public class SAPExtranetsOrderStatusDetails
    {
        #region AlmeRo Values
        /// <summary>
        /// Gets the Sales Document Number
        /// </summary>
        public string SalesDoc { get; set; }
        /// <summary>
        /// Gets the Sales Document Item row number
        /// </summary>		
        public decimal? SalesDocItem { get; set; }
        /// <summary>
        /// Gets the EMB Short text
        /// </summary>		
        public string ShortTextSOI { get; set; }
        /// <summary>
        /// Gets the Style Material Number
        /// </summary>		
        public string MaterialNum { get; set; }
        /// <summary>
		/// Gets the Color Material Number
		/// </summary>		
        public string ColorCode { get; set; }
        /// <summary>
        /// Gets the Material size
        /// </summary>		
        public string GridValue { get; set; }
        /// <summary>
        /// Gets the ORDERED quantity
        /// </summary>
        public decimal OrderedQty { get; set; }
        /// <summary>
        /// Gets the INVOICED quantity
        /// </summary>
        public decimal InvoicedQty { get; set; }
        /// <summary>
        /// gets the OPEN quantity
        /// </summary>
        public decimal OpenQty { get; set; }
        /// <summary>
        /// Gets the Price that customer pays
        /// </summary>		
        public decimal? NetPrice { get; set; }
        /// <summary>
        /// Used to correctly sort the items if necessary
        /// </summary>
        public int SortOrder { get; set; }
        /// <summary>
        /// Gets the Color's description
        /// </summary>
        public string ColorDescription { get; set; }
        /// <summary>
        /// Gets the factory that is assigned to fulfil the line
        /// </summary>
        public string Plant { get; set; }
        /// <summary>
        /// Gets the number of the logo file
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
		/// Gets the Tracking status.  This is addressed at the material level rather than the order as a whole
		/// </summary>
        public int TrackerStatus { get; set; }
        /// <summary>
        /// Stored alongside TrackerStatus; ToTrackerStatus reads only values 1 to 7.
        /// </summary>
        public int Tracker2 { get; set; }
        public string PT { get; set; }

        /// <summary>
        /// Gets the carton the item is in
        /// </summary>
        public string Carton { get; set; }
        /// <summary>
        /// List of line items
        /// </summary>
        [NotMapped]
        public List<SalesOrderVAS> Decoration { get; set; }
       
        /// <summary>
        /// The fields from DelBlk through ScheduleLineDelvDate use the same names and types as
        /// OrderItemDetail, so values can be copied by name. Keep both lists in step.
        /// ScheduleLineDelvDate is kept as an unparsed string.
        /// </summary>
        public string DelBlk { get; set; }
        public string CSRepName { get; set; }
        public int CustGroup { get; set; }
        public string EmbRepName { get; set; }
        public string WMIOrderType { get; set; }
        public string CSREmail { get; set; }
        public string EMBEmail { get; set; }
        public string EDTStatus { get; set; }
        public string Tracking { get; set; }
        public string ShipViaDesc { get; set; }
        public string CreditStatus { get; set; }
        public string SHIPSTREET { get; set; }
        public string SHIPSTRSUP { get; set; }
        public string SHIPTOPOST { get; set; }
        public string SHIPTOCITY { get; set; }
        public string SHIPTOCOUNTRY { get; set; }
        public string SHIPTOREGION { get; set; }
        public string ScheduleLineDelvDate { get; set; }
        #endregion
    }
}
