// Stand-in for Blazor-Analytics: the analytics service is not rebuilt here, so every call is only
// written to the log.
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Blazor.Analytics;

public interface IAnalytics
{
    /// <summary>Sets values sent along with every later event.</summary>
    Task ConfigureGlobalConfigData(Dictionary<string, object> globalConfigData);

    Task TrackEvent(string eventName, object eventData);
}

internal sealed class LoggingAnalytics : IAnalytics
{
    private readonly ILogger<LoggingAnalytics> _logger;

    public LoggingAnalytics(ILogger<LoggingAnalytics> logger) => _logger = logger;

    public Task ConfigureGlobalConfigData(Dictionary<string, object> globalConfigData)
    {
        _logger.LogInformation("Analytics global config {Data}", JsonSerializer.Serialize(globalConfigData));
        return Task.CompletedTask;
    }

    public Task TrackEvent(string eventName, object eventData)
    {
        _logger.LogInformation("Analytics event {EventName} {Data}", eventName, JsonSerializer.Serialize(eventData));
        return Task.CompletedTask;
    }
}

public static class AnalyticsServiceCollectionExtensions
{
    /// <summary>Registers the IAnalytics that logs each call.</summary>
    public static IServiceCollection AddAnalytics(this IServiceCollection services)
        => services.AddScoped<IAnalytics, LoggingAnalytics>();
}
