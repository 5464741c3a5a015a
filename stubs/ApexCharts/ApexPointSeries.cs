// Stand-in for Blazor-ApexCharts' ApexPointSeries: groups its Items by XValue, sums each group with
// YAggregate and hands the points to the enclosing ApexChart, which draws them. Renders nothing.
using Microsoft.AspNetCore.Components;

namespace ApexCharts;

public class DataPoint<TItem>
{
    public object? X { get; set; }
    public decimal? Y { get; set; }
    public IEnumerable<TItem> Items { get; set; } = [];
}

public class ApexPointSeries<TItem> : ComponentBase, IDisposable where TItem : class
{
    [CascadingParameter] private ApexChart<TItem> Chart { get; set; } = default!;

    [Parameter] public IEnumerable<TItem> Items { get; set; } = [];
    [Parameter] public string? Name { get; set; }
    [Parameter] public SeriesType SeriesType { get; set; }
    [Parameter] public Func<TItem, object> XValue { get; set; } = default!;
    [Parameter] public Func<IEnumerable<TItem>, decimal?> YAggregate { get; set; } = default!;
    [Parameter] public Func<DataPoint<TItem>, object>? OrderBy { get; set; }
    [Parameter] public SeriesStroke? Stroke { get; set; }

    internal List<DataPoint<TItem>> Points { get; private set; } = new();

    protected override void OnParametersSet()
    {
        IEnumerable<DataPoint<TItem>> points = (Items ?? [])
            .GroupBy(XValue)
            .Select(group => new DataPoint<TItem> { X = group.Key, Y = YAggregate(group), Items = group.ToList() });
        if (OrderBy != null)
        {
            points = points.OrderBy(OrderBy);
        }
        var computed = points.ToList();
        var unchanged = Points.Select(p => (p.X, p.Y)).SequenceEqual(computed.Select(p => (p.X, p.Y)));
        Points = computed;
        // The chart re-renders its series; it is told only of real changes, so that ends.
        Chart.SetSeries(this, changed: !unchanged);
    }

    public void Dispose() => Chart.RemoveSeries(this);
}
