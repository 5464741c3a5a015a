/*
 * Full product model that extends ProductBase with style, base and extended variant, HTS code,
 * team and packaging data. The two key-value lists carry NotMapped from DataAnnotations.Schema, so
 * a mapper that honours that attribute, such as Entity Framework, gives them no column.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.Models.Products;

public class ProductDetail : ProductBase
{
    /// <summary>
    /// Redeclaring StyleNumber hides ProductBase.StyleNumber, so code that holds this object as a
    /// ProductBase reads and writes the base property, which is a separate value.
    /// </summary>
    public string StyleNumber { get; set; }

    public string ProductName { get; set; }

    /// <summary>
    /// MaterialDescription hides the base member in the same way, so the two copies can hold
    /// different text.
    /// </summary>
    public string MaterialDescription { get; set; }

    public string Styles { get; set; }

    public string AttributesDisplay { get; set; }

    public string BaseStyle { get; set; }

    public string BaseStyleDisplay { get; set; }

    public bool BaseExists { get; set; }

    public string ExtendedStyle { get; set; }

    public bool ExtendedExists { get; set; }

    public string ExtendedStyleDisplay { get; set; }

    public string BaseStyleSizeType { get; set; }

    public string ExtendedStyleSizeType { get; set; }

    public string Gender { get; set; }

    public string HTSCode { get; set; }

    public string ProductDecorationRecommendation { get; set; }

    [NotMapped] public List<KeyValuePair<string, string>> ProductDescription { get; set; }

    public string ProductDescriptionText { get; set; }

    public string ProductHtsCodeUs { get; set; }

    public string ProductHtsCodeCa { get; set; }

    public string ProductNumber { get; set; }

    public string ProductPackagingType { get; set; }

    public string TeamName { get; set; }

    public string TeamLeague { get; set; }

    [NotMapped] public List<KeyValuePair<string, string>> PProductName { get; set; }

    public string Logo { get; set; }

    public bool IsBaseStyle { get; set; }

    public string StyleSizeType { get; set; }

    public string ProductFit { get; set; }

    public string ProductStyleCategory { get; set; }
}
