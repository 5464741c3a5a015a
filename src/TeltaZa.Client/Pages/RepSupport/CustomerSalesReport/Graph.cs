/*
 * Turns sales Cube records into chart-ready totals and builds the ApexCharts options that display
 * them. The aggregation methods sum Total, Subtotal, Tax and Freight over groups of cubes, keyed
 * by year or by year and month, and stamp each group with the first day of its period. The
 * by-month-and-year method then pads every year from the earliest one up to the current year to
 * twelve monthly points and gives each year a palette color. The option builders hold no state;
 * each returns a new configuration whose tooltip formatters are JavaScript source strings carrying
 * the currency code for the country.
 */
using ApexCharts;
using TeltaZa.Shared.Models.Invoice;

namespace TeltaZa.Client.Pages.RepSupport.CustomerSalesReport;

/// <summary>
/// One point on a chart: the four money sums for the period that starts at Date.
/// </summary>
public class DatapointByDate
{
    public DateTime Date { get; set; }
    public decimal Total { get; set; }
    public decimal Subtotal { get; set; }
    public decimal Tax { get; set; }
    public decimal Freight { get; set; }
}

/// <summary>
/// One line in the month-by-year chart: twelve monthly points for a single year, plus the stroke
/// color for that year.
/// </summary>
public class DatasetByYear
{
    public List<DatapointByDate> Datapoints { get; set; } = new();
    public string Color { get; set; } = string.Empty;
}

public static class Graph
{
    ////// Color from https://www.color-hex.com/color-palette/11388
    private static List<string> YearColors =
        new() { "#e6194b", "#3cb44b", "#ffe119", "#4363d8", "#f58231", "#911eb4", "#46f0f0", "#f032e6", "#bcf60c", "#fabebe", "#008080", "#e6beff", "#9a6324", "#fffac8", "#800000", "#aaffc3", "#808000", "#ffd8b1", "#000075", "#808080", "#000000" };

    /// <summary>
    /// Only "CA" gives "CAD"; any other code, including null or empty, gives "USD".
    /// </summary>
    internal static string CurrencyLabel(string CountryCode) => CountryCode == "CA" ? "CAD" : "USD";

    public static List<DatapointByDate> AggregateCubeDataByYear(List<Cube> Cubes, DateTime? StartBound = null)
    {
        // With no StartBound every cube is kept; otherwise a cube counts only if its CubeDate is
        // on or after the bound. Groups are stamped January 1 of their Year and sorted oldest
        // first, so empty input gives an empty list.
        var result = Cubes
            .Where(x => StartBound.HasValue ? x.CubeDate >= StartBound : true)
            .GroupBy(
                x => x.Year,
                (year, cubes) => new DatapointByDate()
                {
                    Date = new DateTime(year, 1, 1),
                    Total = cubes.Aggregate(decimal.Zero, (total, cube) => total + cube.Total),
                    Subtotal = cubes.Aggregate(decimal.Zero, (total, cube) => total + cube.Subtotal),
                    Tax = cubes.Aggregate(decimal.Zero, (total, cube) => total + cube.Tax),
                    Freight = cubes.Aggregate(decimal.Zero, (total, cube) => total + cube.Freight)
                })
            .OrderBy(x => x.Date)
            .ToList();

        return result;
    }

    public static List<DatapointByDate> AggregateCubeDataByQuarter(List<Cube> Cubes)
    {
        if (!Cubes.Any())
        {
            return new List<DatapointByDate>();
        }

        // Groups by year and month, not by quarter, with each point dated the first of its month.
        // There is no sort, so LINQ's GroupBy returns groups in the order their keys first appear
        // in Cubes. A Month outside 1 to 12 makes the DateTime constructor throw.
        var result = Cubes
            .GroupBy(
                x => new { Year = x.Year, Month = x.Month },
                (my, cubes) => new DatapointByDate()
                {
                    Date = new DateTime(my.Year, my.Month, 1),
                    Total = cubes.Aggregate(decimal.Zero, (total, cube) => total + cube.Total),
                    Subtotal = cubes.Aggregate(decimal.Zero, (total, cube) => total + cube.Subtotal),
                    Tax = cubes.Aggregate(decimal.Zero, (total, cube) => total + cube.Tax),
                    Freight = cubes.Aggregate(decimal.Zero, (total, cube) => total + cube.Freight)
                })
            .ToList();

        return result;
    }

    public static List<DatasetByYear> AggregateCubeDataByMonthAndYear(List<Cube> Cubes)
    {
        // This guard is needed because Min on an empty sequence throws InvalidOperationException.
        if (!Cubes.Any())
        {
            return new List<DatasetByYear>();
        }

        var aggregatedCubeData = Cubes
            .GroupBy(
                x => new { Year = x.Year, Month = x.Month },
                (my, cubes) => new DatapointByDate()
                {
                    Date = new DateTime(my.Year, my.Month, 1),
                    Total = cubes.Aggregate(decimal.Zero, (total, cube) => total + cube.Total),
                    Subtotal = cubes.Aggregate(decimal.Zero, (total, cube) => total + cube.Subtotal),
                    Tax = cubes.Aggregate(decimal.Zero, (total, cube) => total + cube.Tax),
                    Freight = cubes.Aggregate(decimal.Zero, (total, cube) => total + cube.Freight)
                })
            .ToList();

        // Years run from the earliest aggregated year through today's year. Cubes dated after the
        // current year are therefore dropped, and if every cube is in a later year the result is
        // empty.
        var minYear = aggregatedCubeData.Min(x => x.Date.Year);
        var currentYear = DateTime.Today.Year; // Assume out graphs don't go into the future
        var result = new List<DatasetByYear>();
        var yearIndex = 0;

        // Example: if the only data is March 2022 and today is in 2024, this loop builds 3
        // datasets of 12 points each, and only the March 2022 point is nonzero.
        for (var year = minYear; year <= currentYear; year++)
        {
            var datapoints = new List<DatapointByDate>();

            for (var month = 1; month <= 12; month++)
            {
                // A month with no group gets a new point whose decimal sums default to zero, so
                // every year has exactly twelve entries in month order. The lookup scans the whole
                // aggregated list for each month.
                var datapoint = aggregatedCubeData.FirstOrDefault(x => x.Date.Year == year && x.Date.Month == month) ??
                    new DatapointByDate() { Date = new DateTime(year, month, 1) };
                datapoints.Add(datapoint);
            }

            // Colors follow the year's position after minYear, not the calendar year. The modulus
            // is Count - 1, which is 20 for this palette, so yearIndex 20 gives 20 % 20 = 0 and
            // reuses the first color.
            result.Add(new DatasetByYear()
            {
                Color = YearColors.ElementAt(yearIndex % (YearColors.Count - 1)),
                Datapoints = datapoints
            });

            yearIndex++;
        }

        return result;
    }

    /// <summary>
    /// Builds a static year-level chart: the toolbar and animations are off, the y-axis is hidden
    /// and the area fill is a gradient. The x-axis Min is January 1 two years before today, so if
    /// today is in 2025 the axis starts at 2023-01-01 and earlier yearly points fall outside the
    /// view. The tooltip title formatter returns an empty string, so only the value shows, written
    /// as '$' + value + ' ' plus the currency code.
    /// </summary>
    public static ApexChartOptions<DatapointByDate> CreateSummaryOptions(string CountryCode) => new ApexChartOptions<DatapointByDate>
    {
        Debug = false,
        Chart = new Chart()
        {
            Toolbar = new Toolbar()
            {
                Show = false
            },
            Animations = new Animations()
            {
                Enabled = false
            }
        },
        Tooltip = new Tooltip()
        {
            X = new TooltipX() { Show = false, Format = "yyyy" },
            Y = new TooltipY()
            {
                Title = new TooltipYTitle()
                {
                    Formatter = "function(name) { return '' }"
                },
                Formatter = "function(value, { series, seriesIndex, dataPointIndex, w }) { return '$' + value + ' " + CurrencyLabel(CountryCode) + "' }"
            },
        },
        Xaxis = new XAxis()
        {
            Min = new DateTime(DateTime.Today.Year - 2, 1, 1),
            Type = XAxisType.Datetime,
            Labels = new XAxisLabels()
            {
                Format = "yyyy",
                ShowDuplicates = false,
                OffsetX = 0
            },
            TickPlacement = TickPlacement.On,
            TickAmount = null
        },
        Yaxis = new List<YAxis>
        {
            new YAxis { Show = false }
        },
        PlotOptions = new ApexCharts.PlotOptions()
        {
            Area = new PlotOptionsArea()
            {
                FillTo = AreaFillTo.End
            }
        },
        Stroke = new Stroke() { Curve = Curve.Straight },
        Fill = new Fill()
        {
            Type = new List<FillType>()
            {
                FillType.Gradient

            },
        }
    };

    public static ApexChartOptions<DatapointByDate> CreateQuarterlySalesOptions(string CountryCode)
    {
        // This is a JavaScript expression, not text. For "CA" it reads '$' + value + ' ' + 'CAD'
        // and is spliced into the y tooltip formatter below.
        var currencyLabel = $"'$' + value + ' ' + '{CurrencyLabel(CountryCode)}'";
        // Doubled braces in the interpolated formatter give literal JavaScript braces. The x
        // tooltip shows the raw category value, and DecimalsInFloat = 0 keeps the y-axis labels
        // whole numbers.
        return new ApexChartOptions<DatapointByDate>
        {
            Debug = true,
            Chart = new Chart()
            {
                Toolbar = new Toolbar()
                {
                    Show = true
                }
            },
            Tooltip = new Tooltip()
            {
                X = new TooltipX()
                {
                    Formatter = "function(value, { series, seriesIndex, dataPointIndex, w }) { return value; }"
                },
                Y = new TooltipY()
                {
                    Title = new TooltipYTitle()
                    {
                        Formatter = "function(seriesName) { return '' }"
                    },
                    Formatter = $"function(value, {{ series, seriesIndex, dataPointIndex, w }}) {{ return {currencyLabel}; }}"
                },
            },
            Xaxis = new XAxis()
            {
                Labels = new XAxisLabels()
                {
                    Format = "",
                    OffsetX = 0,
                    Rotate = -45,
                    ShowDuplicates = false,
                    Style = new AxisLabelStyle()
                    {
                        CssClass = "fw-bold"
                    }
                }
            },
            Yaxis = new List<YAxis>
            {
                new()
                {
                    // The axis title uses the same country-to-currency mapping as the tooltip, for
                    // example "Net Sales (USD)".
                    Title = new AxisTitle()
                    {
                        Text = $"Net Sales ({CurrencyLabel(CountryCode)})",
                        Style = new AxisTitleStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Arial"
                        }
                    },
                    DecimalsInFloat = 0,
                }
            }
        };
    }

    /// <summary>
    /// Meant for the twelve-point yearly datasets. The y tooltip prefixes each value with its
    /// series name and a colon, and the legend sits at the bottom right.
    /// </summary>
    public static ApexChartOptions<DatapointByDate> CreateMonthlySalesOptions(string CountryCode)
    {
        var currencyLabel = $"'$' + value + ' ' + '{CurrencyLabel(CountryCode)}'";
        // In the x tooltip formatter, a value above 12 is read as a timestamp. Otherwise it is
        // read as a month number and placed in the year 2000 with JavaScript's zero-based month,
        // so 3 becomes new Date(2000, 2, 1), shown as "March".
        return new ApexChartOptions<DatapointByDate>
        {
            Chart = new Chart()
            {
                Toolbar = new Toolbar()
                {
                    Show = true
                }
            },
            Legend = new Legend()
            {
                Position = LegendPosition.Bottom,
                HorizontalAlign = Align.Right
            },
            Tooltip = new Tooltip()
            {
                X = new TooltipX()
                {
                    Formatter = "function(value, { series, seriesIndex, dataPointIndex, w }) " +
                                "{ var date = value > 12 ? new Date(value) : new Date(2000, value - 1, 1); " +
                                "return date.toLocaleString('en-US', { month: 'long' }); }"
                },
                Y = new TooltipY()
                {
                    Title = new TooltipYTitle()
                    {
                        Formatter = "function(seriesName) { return seriesName + ':' }"
                    },
                    Formatter = $"function(value, {{ series, seriesIndex, dataPointIndex, w }}) {{ return {currencyLabel}; }}"
                },
            },
            Xaxis = new XAxis()
            {
                Type = XAxisType.Datetime,
                Labels = new XAxisLabels()
                {
                    OffsetX = 0,
                    ShowDuplicates = false,
                    Style = new AxisLabelStyle()
                    {
                        CssClass = "fw-bold"
                    }
                },
            },
            Yaxis = new List<YAxis>
            {
                new()
                {
                    Title = new AxisTitle()
                    {
                        Text = $"Net Sales ({CurrencyLabel(CountryCode)})",
                        Style = new AxisTitleStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Arial"
                        }
                    },
                    DecimalsInFloat = 0,
                },
            }
        };
    }
}
