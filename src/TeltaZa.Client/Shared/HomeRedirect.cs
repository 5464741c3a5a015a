using Microsoft.AspNetCore.Components;

namespace TeltaZa.Client.Shared;

/// <summary>
/// Sends the user to the home page; pages show it to users they don't serve.
/// </summary>
public class HomeRedirect : ComponentBase
{
    [Inject] private NavigationManager Navigation { get; set; } = default!;

    protected override void OnInitialized() => Navigation.NavigateTo("/");
}
