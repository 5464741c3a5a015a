/*
 * Renders a product colour chip that passes its own ProductColor back to the parent on click,
 * mouse-in and mouse-out, and adds an active CSS class while that colour is selected.
 */
using TeltaZa.Shared.Models.Products;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;

namespace TeltaZa.Client.Shared.Products
{
    public partial class ColorChipComponent : ComponentBase
    {
        [Parameter] public ProductColor Color { get; set; }
        [Parameter] public EventCallback<ProductColor> OnColorChipClick { get; set; }
        [Parameter] public EventCallback<ProductColor> OnColorChipMouseIn { get; set; }
        [Parameter] public EventCallback<ProductColor> OnColorChipMouseOut { get; set; }

        /// <summary>
        /// Read on each render; Color must be set or reading IsSelected throws.
        /// </summary>
        private string chipActiveClass
        {
            get
            {
                if (!Color.IsSelected)
                    return string.Empty;

                return "color-chip-active";
            }
        }

        public async Task ColorChipClick()
        {
            // An EventCallback the parent never bound completes without effect.
            await OnColorChipClick.InvokeAsync(Color);
        }

        public async Task ColorChipMouseIn()
        {
            await OnColorChipMouseIn.InvokeAsync(Color);
        }

        public async Task ColorChipMouseOut()
        {
            await OnColorChipMouseOut.InvokeAsync(Color);
        }
    }
}
