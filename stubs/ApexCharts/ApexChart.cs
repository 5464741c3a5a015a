// Stand-in for Blazor-ApexCharts' ApexChart: draws its ApexPointSeries children as a plain inline
// <svg>, bar series as grouped bars and line series as polylines over the same x categories.
// Options are accepted but not read.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ApexCharts;

public class ApexChart<TItem> : ComponentBase where TItem : class
{
    private static readonly string[] Colors = { "#008ffb", "#00e396", "#feb019", "#ff4560", "#775dd0" };
    private readonly List<ApexPointSeries<TItem>> _series = new();

    [Parameter] public ApexChartOptions<TItem>? Options { get; set; }
    [Parameter] public XAxisType? XAxisType { get; set; }
    [Parameter] public string? Title { get; set; }
    [Parameter] public object? Height { get; set; }
    [Parameter] public object? Width { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    internal void SetSeries(ApexPointSeries<TItem> series, bool changed)
    {
        if (!_series.Contains(series))
        {
            _series.Add(series);
            changed = true;
        }
        if (changed)
        {
            StateHasChanged();
        }
    }

    internal void RemoveSeries(ApexPointSeries<TItem> series)
    {
        if (_series.Remove(series))
        {
            StateHasChanged();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<CascadingValue<ApexChart<TItem>>>(1);
        builder.AddAttribute(2, "Value", this);
        builder.AddAttribute(3, "IsFixed", true);
        builder.AddAttribute(4, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.AddMarkupContent(5, DrawSvg());
        builder.CloseElement();
    }

    private string DrawSvg()
    {
        // A size such as "100%" or "auto" parses to no number here, so the chart falls back to 600
        // by 300; ApexCharts accepts such values and fits the chart to its container.
        double width = ToNumber(Width) ?? 600, height = ToNumber(Height) ?? 300;
        var titleSpace = string.IsNullOrEmpty(Title) ? 0 : 20;
        var labelSpace = height >= 150 ? 20 : 0;
        double top = titleSpace + 5, bottom = height - labelSpace - 5, left = 5, right = width - 5;

        var categories = _series.SelectMany(s => s.Points.Select(p => p.X)).Distinct().ToList();
        var max = _series.SelectMany(s => s.Points).Select(p => p.Y ?? 0).DefaultIfEmpty(0).Max();
        var min = Math.Min(0, _series.SelectMany(s => s.Points).Select(p => p.Y ?? 0).DefaultIfEmpty(0).Min());
        var range = max - min == 0 ? 1 : (double)(max - min);
        var slot = categories.Count == 0 ? 0 : (right - left) / categories.Count;
        double Y(decimal? value) => bottom - (double)((value ?? 0) - min) / range * (bottom - top);
        double SlotCenter(object? x) => left + slot * (categories.IndexOf(x) + 0.5);

        var svg = new System.Text.StringBuilder();
        svg.Append($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{N(width)}\" height=\"{N(height)}\" viewBox=\"0 0 {N(width)} {N(height)}\" font-family=\"Arial\" font-size=\"11\">");
        if (titleSpace > 0)
        {
            svg.Append($"<text x=\"{N(width / 2)}\" y=\"15\" text-anchor=\"middle\" font-size=\"14\">{Escape(Title)}</text>");
        }
        svg.Append($"<line x1=\"{N(left)}\" y1=\"{N(Y(0))}\" x2=\"{N(right)}\" y2=\"{N(Y(0))}\" stroke=\"#ccc\"/>");

        var bars = _series.Where(s => s.SeriesType == SeriesType.Bar).ToList();
        for (var i = 0; i < _series.Count; i++)
        {
            var series = _series[i];
            var color = series.Stroke?.Color ?? Colors[i % Colors.Length];
            var name = Escape(series.Name);
            if (series.SeriesType == SeriesType.Bar)
            {
                var barWidth = slot * 0.8 / bars.Count;
                var offset = slot * 0.1 + barWidth * bars.IndexOf(series);
                foreach (var point in series.Points)
                {
                    var x = left + slot * categories.IndexOf(point.X) + offset;
                    double y0 = Y(0), y1 = Y(point.Y);
                    svg.Append($"<rect x=\"{N(x)}\" y=\"{N(Math.Min(y0, y1))}\" width=\"{N(barWidth)}\" height=\"{N(Math.Abs(y0 - y1))}\" fill=\"{color}\"><title>{(name.Length > 0 ? name + " " : "")}{Escape(Label(point.X))}: {point.Y}</title></rect>");
                }
            }
            else
            {
                var points = string.Join(" ", series.Points.Select(p => $"{N(SlotCenter(p.X))},{N(Y(p.Y))}"));
                svg.Append($"<polyline fill=\"none\" stroke=\"{color}\" stroke-width=\"{N(series.Stroke?.Width ?? 2)}\" points=\"{points}\"><title>{name}</title></polyline>");
            }
        }
        if (labelSpace > 0)
        {
            foreach (var category in categories)
            {
                svg.Append($"<text x=\"{N(SlotCenter(category))}\" y=\"{N(height - 6)}\" text-anchor=\"middle\">{Escape(Label(category))}</text>");
            }
        }
        svg.Append("</svg>");
        return svg.ToString();
    }

    /// <summary>
    /// ApexCharts chooses date label formats from the span shown; this stub writes only the year on
    /// a Datetime axis, and the invariant short date on any other axis.
    /// </summary>
    private string Label(object? x) => x is DateTime date
        ? date.ToString(XAxisType == ApexCharts.XAxisType.Datetime ? "yyyy" : "d", CultureInfo.InvariantCulture)
        : Convert.ToString(x, CultureInfo.InvariantCulture) ?? string.Empty;

    private static double? ToNumber(object? value) =>
        double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture)?.Replace("px", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : null;

    private static string N(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    private static string Escape(string? text) => System.Net.WebUtility.HtmlEncode(text ?? string.Empty);
}
