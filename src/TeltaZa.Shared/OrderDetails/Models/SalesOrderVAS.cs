/*
 * Holds one VAS record for a sales document item and is the element type of the Decoration list on
 * SAPExtranetsOrderStatusDetails. It shares that class's SalesDoc and SalesDocItem names and
 * types, so the two can be matched on them.
 */
using System;

namespace TeltaZa.Shared.OrderDetails.Models
{
    [Serializable]
    public class SalesOrderVAS
    {
        public string SalesDoc { get; set; }
        public decimal? SalesDocItem { get; set; }
        public string VASCode { get; set; }
        public string SpecialServiceType { get; set; }
        public string MaterialNum { get; set; }
        public string ChargeCode { get; set; }
        public string VASConditionRec { get; set; }
        public string VASCustField1 { get; set; }
        public string VASCustField2 { get; set; }
        public string VASCustField3 { get; set; }
        public string RefDocNum { get; set; }
        public string ScheduleLine { get; set; }
	}
}
