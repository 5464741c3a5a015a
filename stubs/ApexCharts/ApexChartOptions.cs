// Stand-in for Blazor-ApexCharts' option objects. The stand-in chart draws a plain svg, so these
// are only accepted and not read.
namespace ApexCharts;

public class ApexChartOptions<TItem> where TItem : class
{
    public bool Debug { get; set; }
    public Chart? Chart { get; set; }
    public Tooltip? Tooltip { get; set; }
    public XAxis? Xaxis { get; set; }
    public List<YAxis>? Yaxis { get; set; }
    public PlotOptions? PlotOptions { get; set; }
    public Stroke? Stroke { get; set; }
    public Fill? Fill { get; set; }
    public Legend? Legend { get; set; }
}

public class Chart
{
    public Toolbar? Toolbar { get; set; }
    public Animations? Animations { get; set; }
}

public class Toolbar
{
    public bool? Show { get; set; }
}

public class Animations
{
    public bool? Enabled { get; set; }
}

public class Tooltip
{
    public TooltipX? X { get; set; }
    public TooltipY? Y { get; set; }
}

public class TooltipX
{
    public bool? Show { get; set; }
    public string? Format { get; set; }
    public string? Formatter { get; set; }
}

public class TooltipY
{
    public TooltipYTitle? Title { get; set; }
    public string? Formatter { get; set; }
}

public class TooltipYTitle
{
    public string? Formatter { get; set; }
}

public class XAxis
{
    public object? Min { get; set; }
    public XAxisType? Type { get; set; }
    public XAxisLabels? Labels { get; set; }
    public TickPlacement? TickPlacement { get; set; }
    public object? TickAmount { get; set; }
}

public class XAxisLabels
{
    public string? Format { get; set; }
    public bool? ShowDuplicates { get; set; }
    public double? OffsetX { get; set; }
    public double? Rotate { get; set; }
    public AxisLabelStyle? Style { get; set; }
}

public class AxisLabelStyle
{
    public string? CssClass { get; set; }
}

public class YAxis
{
    public bool? Show { get; set; }
    public AxisTitle? Title { get; set; }
    public int? DecimalsInFloat { get; set; }
}

public class AxisTitle
{
    public string? Text { get; set; }
    public AxisTitleStyle? Style { get; set; }
}

public class AxisTitleStyle
{
    public string? FontSize { get; set; }
    public string? FontFamily { get; set; }
}

public class PlotOptions
{
    public PlotOptionsArea? Area { get; set; }
}

public class PlotOptionsArea
{
    public AreaFillTo? FillTo { get; set; }
}

public class Stroke
{
    public Curve? Curve { get; set; }
}

public class Fill
{
    public List<FillType>? Type { get; set; }
}

public class Legend
{
    public LegendPosition? Position { get; set; }
    public Align? HorizontalAlign { get; set; }
}

/// <summary>How one series' line is drawn.</summary>
public class SeriesStroke
{
    public double? Width { get; set; }
    public string? Color { get; set; }
    public double? DashSpace { get; set; }
}

public enum XAxisType { Category, Datetime }

/// <summary>
/// The library's SeriesType also has Area, Pie, Donut and more; this stub has only Line and Bar,
/// and its chart draws every series that is not Bar as a line.
/// </summary>
public enum SeriesType { Line, Bar }

public enum TickPlacement { On }

public enum AreaFillTo { End }

public enum Curve { Straight }

public enum FillType { Gradient }

public enum LegendPosition { Bottom }

public enum Align { Right }
