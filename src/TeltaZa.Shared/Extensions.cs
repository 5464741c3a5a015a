/*
 * Static helpers that read fixed character positions of a style code to derive a gender label, a
 * brand name, a logo image path or sibling codes. Alongside them are lookup tables for logo
 * placements, logo color codes and a list of region codes, converters from plant, sales-org and
 * tracker values to text, reflection helpers for query strings and enum descriptions, and a
 * lenient JSON boolean converter. The dictionaries and the array are public mutable static fields,
 * so every caller shares them. The style helpers index into the string directly, so they need a
 * non-null code long enough for the position they read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Text;
using System.ComponentModel;
using System.Reflection;
using System.Web;

namespace TeltaZa.Shared
{
	public static class Extensions{
		/// <summary>
		/// Returns false for null or empty. Otherwise it keeps the first eight characters and
		/// requires them to start with MR and not be either excluded code. Non-empty input shorter
		/// than eight characters makes Substring throw ArgumentOutOfRangeException.
		/// </summary>
		public static bool IsBasicsStyle(this string source){
			if (string.IsNullOrEmpty(source)) return false;
			source = source.Substring(0, 8);	// 8 characters will clear the Color string
			// Matching here is exact and case-sensitive on the eight-character prefix, and so is
			// the MR test, so a lowercase code is rejected by StartsWith before the exclusions
			// matter.
			var exclude = new List<string> {"MRK00040", "MRK00037"};
			return source.StartsWith("MR") && !exclude.Contains(source);
		}

		/// <summary>
		/// Builds three codes from one by replacing the character at index 7 with 1, 2 and 3 in
		/// turn; for example ABCDEFGHIJ gives ABCDEFG1IJ, ABCDEFG2IJ and ABCDEFG3IJ. The input must
		/// be at least eight characters long, or Remove throws.
		/// </summary>
		public static List<string> ToBasicsStyles(this string style){
			var maleFemale = new List<string>();
			StringBuilder MaleStyle = new StringBuilder(style);
			// Remove then Insert at the same index swaps exactly one character and keeps the
			// length, so the same builder can be reused for the next two variants.
			MaleStyle.Remove(7, 1);
			MaleStyle.Insert(7, "1");
			maleFemale.Add(MaleStyle.ToString());

			MaleStyle.Remove(7, 1);
			MaleStyle.Insert(7, "2");
			maleFemale.Add(MaleStyle.ToString());

			MaleStyle.Remove(7, 1);
			MaleStyle.Insert(7, "3");
			maleFemale.Add(MaleStyle.ToString());
			return maleFemale;
		}

		/// <summary>
		/// Maps the first character, compared in lowercase, to a gender label: l and w both give
		/// Womens, and anything unmatched gives Unisex. An empty string throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static string ToGender(this string style)
		{
			var type = string.Empty;

			switch (style.ToLower()[0])
			{
				case 'm':
					type = "Mens";
					break;
				case 'b':
					type = "Big & Tall";
					break;
				case 'l':
					type = "Womens";
					break;
				case 'w':
					type = "Womens";
					break;
				default:
					type = "Unisex";
					break;
			}
			return type;
		}

		/// <summary>
		/// Returns a brand for a given SAP Style
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public static string ToBrand(this string style)
		{
			// Only the second character decides the brand, compared in lowercase, so a code
			// shorter than two characters throws. The default branch returns the same name as the
			// main set, so any unlisted letter falls back to it.
			char brandChar = style.ToLower()[1];

			char[] mainBrands = { 'c', 'd', 'u', 'o' };
			char[] CliqueBrands = { 'n', 'q', 'r', 't' };
			string brand = string.Empty;
			switch (brandChar)
			{
				// The guarded cases are tested in order before the constant ones, but the two
				// letter sets, b and a don't overlap, so the order doesn't change the result.
				case var main when mainBrands.Contains(main):
					brand = "Harbor & Finch";
					break;
				case var clique when CliqueBrands.Contains(clique):
					brand = "Brightway";
					break;
				case 'b':
					brand = "HFUK";
					break;
				case 'a':
					brand = "AURORA";
					break;
				default:
					brand = "Harbor & Finch";
					break;
			}

			return brand;
		}

		/// <summary>
		/// Returns a whsl/brand for a given SAP Style
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public static string ToBrandUrl(this string style)
		{
			// Mirrors ToBrand case for case but returns a logo image path. Keep both switches on
			// the same letter sets so a style's name and logo agree; the main-set path carries a
			// percent-encoded space.
			char brandChar = style.ToLower()[1];

			char[] mainBrands = { 'c', 'd', 'u', 'o' };
			char[] CliqueBrands = { 'n', 'q', 'r', 't' };
			string brand = string.Empty;
			switch (brandChar)
			{
				case var main when mainBrands.Contains(main):
					brand = "/images/logo/H&F%20Logo.jpg";
					break;
				case var clique when CliqueBrands.Contains(clique):
					brand = "/images/logo/brightway_logo_Text.jpg";
					break;
				case 'b':
					brand = "/images/logo/HFuk.jpg";
					break;
				case 'a':
					brand = "/images/logo/AURORA.jpg";
					break;
				default:
					brand = "/images/logo/H&F%20Logo.jpg";
					break;
			}

			return brand;
		}

        /// <summary>
        /// Maps placement codes to display text using the default ordinal, case-sensitive comparer.
        /// The field is public and mutable, so a change made by any caller is seen by all.
        /// </summary>
        public static Dictionary<string, string> LogoPlacements = new()
        {
            { "LC", "Left Chest"},
            { "RC", "Right Chest"},
            { "LS", "Left Sleeve"},
            { "RS", "Right Sleeve"},
            { "ALBP", "Above Left Back Pocket"},
            { "ALCU", "Above Left Cuff"},
            { "ALP", "Above Left Pocket"},
            { "ARBP", "Above Right Back Pocket"},
            { "ARCU", "Above Right Cuff"},
            { "ARP", "Above Right Pocket"},
            { "BCO", "Back of the Collar"},
            { "BLC", "Below Left Chest"},
            { "BLS", "Below Left Sleeve"},
            { "CB", "Center Back"},
            { "CC", "Center Chest"},
            { "FB", "Full Back"},
            { "FF", "Full Front"},
            { "FLL", "Front Left Leg"},
            { "FLTH", "Front Left Thigh"},
            { "FRL", "Front Right Leg"},
            { "FRTH", "Front Right Thigh"},
            { "IBY", "Inside Back Yoke"},
            { "LCOB", "Left Collar Bottom"},
            { "LCOF", "Left Collar Front"},
            { "LHL", "Left Hem Line"},
            { "OLBP", "On Left Back Pocket"},
            { "OLCU", "On Left Cuff"},
            { "OLP", "On Left Pocket"},
            { "ORBP", "On Right Back Pocket"},
            { "ORCU", "On Right Cuff"},
            { "ORP", "On Right Pocket"},
            { "RCOB", "Right Collar Bottom"},
            { "RCOF", "Right Collar Front"},
            { "RHL", "Right Hem Line"},
            { "SP1", "Special Placement for Logo 1"},
            { "SP2", "Special Placement for Logo 2"},
            { "TLCO", "Tip of Left Collar"},
            { "TN", "Turtleneck"},
            { "TRCO", "Tip of Right Collar"}
        };

		/// <summary>
		/// Maps one-letter codes to LogoColorInstruction values. The indexer throws
		/// KeyNotFoundException for an unknown or lowercase letter, so use TryGetValue where the
		/// code may be absent.
		/// </summary>
		public static Dictionary<string, Shared.Models.Logos.LogoColorInstruction> LogoColorUps = new()
		{
			{ "S", Shared.Models.Logos.LogoColorInstruction.CustomerSpecific},
			{ "R", Shared.Models.Logos.LogoColorInstruction.ReOrder},
			{ "C", Shared.Models.Logos.LogoColorInstruction.ColorCoordinate},
			{ "L", Shared.Models.Logos.LogoColorInstruction.MonoLight},
			{ "D", Shared.Models.Logos.LogoColorInstruction.MonoDark},
			{ "T", Shared.Models.Logos.LogoColorInstruction.ToneOnTone},
			{ "B", Shared.Models.Logos.LogoColorInstruction.Black},
			{ "W", Shared.Models.Logos.LogoColorInstruction.White}
		};

        /// <summary>
        /// Holds eighteen uppercase two-letter state, province and territory codes; Contains on
        /// this array compares case-sensitively.
        /// </summary>
        public static string[] RentonStates = { "WA", "OR", "ID", "MT", "WY", "CA", "NV", "UT", "CO", "AZ", "NM", "AK", "HI", "BC", "NT", "SK", "AB", "YT" };

        /// <summary>
        /// Reflects over the object's public instance properties, skips any whose value is null,
        /// and joins name=value pairs with &amp;, URL-encoding only the value's ToString text. For
        /// example, an object whose only non-null property is Keywords set to red shirt gives
        /// Keywords=red+shirt. Property order follows GetProperties, which isn't guaranteed, and
        /// each getter runs twice.
        /// </summary>
        public static string GetQueryString(this object obj)
        {
            var properties = from p in obj.GetType().GetProperties()
                             where p.GetValue(obj, null) != null
                             select p.Name + "=" + HttpUtility.UrlEncode(p.GetValue(obj, null).ToString());

            return String.Join("&", properties.ToArray());
        }

		/// <summary>
		/// Exact string match on three plant codes; any other value, including null, returns an
		/// empty string.
		/// </summary>
		public static string ToPlantName(this string plant){
			switch (plant)
			{
				case "0010":
					return "Seattle, WA";
				case "0020":
					return "Cincinnati, OH";
				case "0040":
					return "Toronto, ON";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Converts SAP sales org to country code
		/// </summary>
		/// <param name="salesOrg"></param>
		/// <returns></returns>
		public static string ToCountry(this string salesOrg){
			// Only the exact value 0010 maps to US, and every other string, including empty, maps
			// to CA. A null receiver throws because Equals is an instance call.
			if(salesOrg.Equals("0010")){
				return "US";
			}else{
				return "CA";
			}
		}

		/// <summary>
		/// Values 1 to 7 are named. Anything else, including 0 and negatives, reads as Shipped.
		/// </summary>
		public static string ToTrackerStatus(this int trackerInt)
		{
			// Case 6 and the default produce the same text, so Shipped alone doesn't reveal which
			// input produced it.
			var trackerString = string.Empty;
			switch (trackerInt)
			{
				case 1:
					trackerString = "Received";
					break;
				case 2:
					trackerString = "On Hold";
					break;
				case 3:
					trackerString = "Confirmed";
					break;
				case 4:
					trackerString = "In Production";
					break;
				case 5:
					trackerString = "Partially Shipped";
					break;
				case 6:
					trackerString = "Shipped";
					break;
				case 7:
					trackerString = "Ready for Pickup";
					break;
				default:
					trackerString = "Shipped";
					break;
			}

			return trackerString;
		}

		/// <summary>
		/// Returns the Description attribute of an enum value, or its name.
		/// </summary>
		public static string GetDescription(this System.Enum GenericEnum)
		{
			// Looks up the member named by the value's ToString. A combined flags value or an
			// undefined number has no such single member, so it falls through to the ToString
			// text, as does a member without a DescriptionAttribute.
			Type genericEnumType = GenericEnum.GetType();
			System.Reflection.MemberInfo[] memberInfo = genericEnumType.GetMember(GenericEnum.ToString());
			if ((memberInfo != null && memberInfo.Length > 0))
			{
				// Inherited attributes are ignored, and only the first DescriptionAttribute found
				// is used.
				var _Attribs = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
				if ((_Attribs != null && _Attribs.Count() > 0))
				{
					return ((DescriptionAttribute)_Attribs.ElementAt(0)).Description;
				}
			}
			return GenericEnum.ToString();
		}
	}

	/// <summary>
	/// Reads booleans leniently but always writes a native JSON true or false, so a value read from
	/// the string true is written back as a boolean token.
	/// </summary>
	public class JsonBooleanConverter : JsonConverter<bool>
    {
		public override bool CanConvert(Type typeToConvert)
		{
			return typeToConvert == typeof(bool);
		}
        public override bool Read(ref System.Text.Json.Utf8JsonReader reader, Type typeTOConvert, System.Text.Json.JsonSerializerOptions options)
        {
			try
			{
				// Native boolean tokens return directly; any other token falls through to
				// GetString.
				if (reader.TokenType == System.Text.Json.JsonTokenType.True) return true;
				if (reader.TokenType == System.Text.Json.JsonTokenType.False) return false;
				// Only the exact lowercase string true yields true, so True, TRUE or 1 as strings
				// give false, and a JSON null gives false. Tokens GetString can't read, such as
				// numbers, throw InvalidOperationException, which the catch turns into false.
				var result = reader.GetString();
				return result == "true" ? true : false;
			}
			catch
            {
                return false;
            }
		}

        public override void Write(System.Text.Json.Utf8JsonWriter writer, bool value, System.Text.Json.JsonSerializerOptions options)
        {
            writer.WriteBooleanValue(value);
        }
    }
}
