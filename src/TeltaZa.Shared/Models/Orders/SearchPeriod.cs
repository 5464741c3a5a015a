using System;
using System.Collections.Generic;

namespace TeltaZa.Shared.Models.Orders
{
    /// <summary>
    /// Represents a periodic qualifier for a search term.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(SearchPeriodJsonConverter))]
    public class SearchPeriod
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchPeriod"/> class.
        /// </summary>
        /// <param name="value">Valid string representing a search period.</param>
        private SearchPeriod(string value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets the value of this <see cref="SearchPeriod"/>.
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Gets <see cref="SearchPeriod"/>(All).
        /// </summary>
        public static SearchPeriod All
        {
            // Every getter returns a new instance. Compare periods with == or Equals, because
            // reference equality between two reads never holds.
            get { return new SearchPeriod("All"); }
        }

        /// <summary>
        /// Gets <see cref="SearchPeriod"/>of the current year.
        /// </summary>
        public static SearchPeriod CurrentYear
        {
            // This uses the local clock at the moment of each read. The list in validTerms is
            // built again on each access, so TryParse and the implicit conversion accept the
            // year that CurrentYear returns, even after a year change.
            get { return new SearchPeriod(DateTime.Now.Year.ToString()); }
        }

        /// <summary>
        /// Gets <see cref="SearchPeriod"/>of the previous year.
        /// </summary>
        public static SearchPeriod PreviousYear
        {
            get { return new SearchPeriod((DateTime.Now.Year - 1).ToString()); }
        }

        /// <summary>
        /// Gets <see cref="SearchPeriod"/>with baseline and range values provided.
        /// </summary>
        public static SearchPeriod BetweenEntryDates
        {
            get { return new SearchPeriod("Entered Between"); }
        }

        /// <summary>
        /// Gets <see cref="SearchPeriod"/>with a baseline value.
        /// </summary>
        public static SearchPeriod OnEntryDate
        {
            get { return new SearchPeriod("Entered On"); }
        }

        /// <summary>
        /// Gets SearchPeriod with baseline value 60 days before today.
        /// </summary>
        public static SearchPeriod Last60Days
        {
            get { return new SearchPeriod("Last 60 Days"); }
        }

        /// <summary>
        /// Determines if string can represent a valid <see cref="SearchPeriod"/> and outputs if so.
        /// </summary>
        /// <param name="value">The value to try and interpret as a <see cref="SearchPeriod"/>.</param>
        /// <param name="period">The interpreted <see cref="SearchPeriod"/> if value could be interpreted.</param>
        /// <returns>True if valid value, false otherwise.</returns>
        public static bool TryParse(string value, out SearchPeriod? period)
        {
            // Matching is exact and case-sensitive. A null value finds no entry, so it returns
            // false.
            if (validTerms.Contains(value))
            {
                period = new SearchPeriod(value);
                return true;
            }

            period = null;
            return false;
        }

        /// <summary>
        /// Returns <see cref="SearchPeriod"/> as string.
        /// </summary>
        /// <returns>string representation of <see cref="SearchPeriod"/>.</returns>
        public override string ToString()
        {
            return this.Value;
        }

        /// <summary>
        /// Gets the hash code of the <see cref="SearchPeriod"/> value.
        /// </summary>
        /// <returns>Hash code from value.</returns>
        public override int GetHashCode()
        {
            // The hash is built from Value alone, which keeps it consistent with == and Equals.
            // Distinct instances holding the same text hash alike.
            return this.Value.GetHashCode();
        }

        /// <summary>
        /// Determines equivalence of two <see cref="SearchPeriod"/>.
        /// </summary>
        /// <param name="searchPeriod">Comparative <see cref="SearchPeriod"/> value.</param>
        /// <returns>Whether values are the same.</returns>
        public override bool Equals(object? searchPeriod)
        {
            // The 'as' cast gives null for anything that is not a SearchPeriod. The overloaded ==
            // then compares null against this Value, so the result is false.
            return searchPeriod as SearchPeriod == this;
        }

        /// <summary>
        /// Determines equivalence of two <see cref="SearchPeriod"/>.
        /// </summary>
        /// <param name="searchPeriod">Comparative <see cref="SearchPeriod"/> value.</param>
        /// <returns>Whether values are the same.</returns>
        public bool Equals(SearchPeriod searchPeriod)
        {
            return searchPeriod == this;
        }

        /// <summary>
        /// Determines equivalence of two <see cref="SearchPeriod"/>.
        /// </summary>
        /// <param name="lhs">Left hand side value to compare.</param>
        /// <param name="rhs">Right hand side value to compare.</param>
        /// <returns>True if values are same, false otherwise.</returns>
        public static bool operator ==(SearchPeriod lhs, SearchPeriod rhs)
        {
            // Values are compared as ordinal, case-sensitive strings, so "all" never equals All.
            // Two null operands compare equal, and one null operand compares unequal.
            return lhs?.Value == rhs?.Value;
        }

        /// <summary>
        /// Determines inequality of two <see cref="SearchPeriod"/>.
        /// </summary>
        /// <param name="lhs">Left hand side value to compare.</param>
        /// <param name="rhs">Right hand side value to compare.</param>
        /// <returns>True if values are different, false otherwise.</returns>
        public static bool operator !=(SearchPeriod lhs, SearchPeriod rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Creates new instance of SearchPeriod from a string, returning exception for a wrong input.
        /// </summary>
        /// <param name="value">String to interpret as SearchPeriod.</param>
        /// <returns>SearchPeriod if string's valid. Exception if not.</returns>
        /// <exception cref="ArgumentException">For an invalid string being converted.</exception>
        public static implicit operator SearchPeriod(string value)
        {
            // This conversion throws instead of returning null. A plain assignment of text to a
            // SearchPeriod can therefore raise ArgumentException.
            if (!validTerms.Contains(value))
            {
                throw new ArgumentException(value + " cannot implicitly be converted to type SearchPeriod.");
            }

            // A new instance is created, so the caller does not share it with validTerms or with
            // other conversions.
            return new SearchPeriod(value);
        }

        /// <summary>
        /// The string values that represent a valid <see cref="SearchPeriod"/>.
        /// </summary>
        private static List<string> validTerms => new List<string>()
        {
            All.ToString(),
            CurrentYear.ToString(),
            PreviousYear.ToString(),
            BetweenEntryDates.ToString(),
            OnEntryDate.ToString(),
            Last60Days.ToString(),
        };
    }
}
