using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using TeltaZa.Client;
using TeltaZa.Client.Code;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");
ClientServices.ConfigureServices(builder.Services, new Uri(builder.HostEnvironment.BaseAddress), builder.Configuration);

var host = builder.Build();
// Created now so that its account-change subscription sees the first account load.
host.Services.GetRequiredService<Analytics>();
await host.RunAsync();
