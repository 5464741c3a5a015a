/*
 * Turns one line of a detailed order into a flat record for order tracking. The constructor copies
 * item-level fields from OrderItemDetail and takes the header from the parent DetailedOrder. It
 * also resolves the tracker by matching tracking numbers, and starts the image strings, logo path,
 * logo descriptions and logo-image list empty. GetStyleNumber builds a style key from the copied
 * material, color and logos. OrderDetailLogo pairs a logo material with its description, path and
 * field, plus flags for development status and load errors.
 */
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.OrderDetails.Models;

namespace TeltaZa.Client.Pages.MyItems
{
    public class OrderTrackingItem
    {
        public string Image;
        public string Material;
        public string Color;
        public string MaterialDescription;
        public bool IsVisible= true;
        public Dictionary<string, int> QtyTable;
        public int OrderTotal;
        public List<LineLogo> Logos;
        public Dictionary<string, string> LogoDescriptions;
        public string LogoPath;
        public List<OrderDetailLogo> LogosWithImages;
        public DetailHeader Header;
        public string ScheduleLineDelvDate;
        public int TrackerStatus;

        public string? Plant;
        public string DeliveryBlock;

        public string Tracking;
        public string? Tracker;

        public string EncodedThumbnailImage;
        public string EncodedFullSizedImage;
        public string EDTStatus;
        public string CSREmail;
        public string CSRepName;
        public string CreditStatus;
        public string EmbRepName;
        public string EmbRepEmail;

        public OrderTrackingItem(
            OrderItemDetail orderItemDetail,
            DetailedOrder orderDetail,
            bool isVisible = true
        )
        {
            IsVisible = isVisible;
            Image = orderItemDetail.Image;
            Material = orderItemDetail.Material;
            Color = orderItemDetail.Color;
            MaterialDescription = orderItemDetail.MaterialDescription;
            QtyTable = orderItemDetail.QtyTable;
            OrderTotal = orderItemDetail.OrderTotal;
            // A null logo list becomes an empty one, so GetStyleNumber can read Logos.Count
            // without a null check.
            Logos = orderItemDetail.Logos ?? new List<LineLogo>();
            Header = orderDetail.Header;
            ScheduleLineDelvDate = orderItemDetail.ScheduleLineDelvDate;
            TrackerStatus = orderItemDetail.TrackerStatus;
            Plant = orderItemDetail.Plant;
            Tracking = orderItemDetail.Tracking;
            // The tracker comes from the first order tracking entry whose CHTRKN equals this
            // item's tracking number. With no match, Tracker stays null.
            Tracker = orderDetail.Tracking.FirstOrDefault(x => x.CHTRKN == orderItemDetail.Tracking)?.Tracker;
            CSREmail = orderItemDetail.CSREmail;
            CSRepName = orderItemDetail.CSRepName;
            CreditStatus = orderItemDetail.CreditStatus;
            DeliveryBlock = orderItemDetail.DelBlk;
            // These members are not taken from either source object. They begin as empty values
            // rather than null.
            LogoDescriptions = new Dictionary<string, string>();
            EncodedThumbnailImage = string.Empty;
            EncodedFullSizedImage = string.Empty;
            LogoPath = string.Empty;
            EDTStatus = orderItemDetail.EDTStatus;
            LogosWithImages = new List<OrderDetailLogo>();
            EmbRepName = orderItemDetail.EmbRepName;
            EmbRepEmail = orderItemDetail.EMBEmail;
        }

        /// <summary>
        /// The key is material plus color, plus the first logo's material when any logo exists. For
        /// example, Material "A1", Color "02" and a first LogoMaterial "L9" give "A102L9", and with
        /// no logos the result is "A102". Logos after the first never affect the key.
        /// </summary>
        public string GetStyleNumber()
        {
            return Logos.Count > 0
                ? Material + Color + Logos.First().LogoMaterial
                : Material + Color;
        }
    }

    public class OrderDetailLogo
    {
        public string LogoMaterial { get; set; }
        public string LogoDescription { get; set; }
        public string LogoPath { get; set; }
        public string LogoField { get; set; }
        public bool IsInDevelopment { get; set; }
        public bool LoadHasError { get; set; }

        /// <summary>
        /// Both flags default to false, so a logo counts as neither in development nor failed
        /// unless the caller passes true.
        /// </summary>
        public OrderDetailLogo(string logoMaterial, string logoDescription, string logoPath, string LogoField, bool InDevelopment = false, bool HasError = false)
        {
            LogoMaterial = logoMaterial;
            LogoDescription = logoDescription;
            LogoPath = logoPath;
            this.LogoField = LogoField;
            IsInDevelopment = InDevelopment;
            LoadHasError = HasError;
        }
    }
}
