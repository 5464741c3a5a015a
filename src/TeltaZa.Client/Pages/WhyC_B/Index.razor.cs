/*
 * Builds a marketing page from a hero banner followed by a vertical run of eight image-and-text
 * tiles with alternating sides. Each tile is described by one entry in a list held by the page
 * instance. Entries whose text uses only constant links get their content fragment in the field
 * initializer. The others get it in OnInitializedAsync, because their links depend on the current
 * customer account's country read through the injected app state. BuildRenderTree then walks the
 * list in order, so tile order and image side both follow list position, and any fragment set
 * before the first render is what the tile shows.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TeltaZa.Client.Code;
using TeltaZa.Client.Shared.General;
using TeltaZa.Client.Shared.Misc;

namespace TeltaZa.Client.Pages.WhyC_B
{
    [Route("/WhyDRAVOBEX")]
    public class Index : ComponentBase
    {
        [Inject] AppState _appState { get; set; } = null!;
        /// <summary>
        /// These links are constants rather than instance fields, so the fragments created in the
        /// pageContent field initializer can refer to them; a field initializer cannot read
        /// instance members.
        /// </summary>
        private const string _promosHref = "https://www.corporatestore.example/images/menus/Promostandards_20230712013903.pdf?utm_campaign=Q3%20Product%20Focus&utm_source=hs_email&utm_medium=email&_hsenc=p2ANqtz-9_c5OrH3JOHuCMs7-a0PIkjV7F9jFsmZXj1smSHZ3n5eCpq7K_TUGmr5n3huFkUaxbB5j_";
        private const string _shareShipUSHref = "https://www.corporatestore.example/images/menus/Share%20Ship%20Program%202024-US_20240307201349.pdf?utm_campaign=Q3%20Product%20Focus&utm_source=hs_email&utm_medium=email&_hsenc=p2ANqtz-9_c5OrH3JOHuCMs7-a0PIkjV7F9jFsmZXj1smSHZ3n5eCpq7K_TUGmr5n3huFkUaxbB5j_";
        private const string _shareShipCAHref = "https://www.corporatestore-ca.example/images/menus/Share%20Ship%20Program%202024-CA_20240308020625.pdf?utm_campaign=2022%20MWP%20GTM&utm_source=hs_email&utm_medium=email&_hsenc=p2ANqtz-_Bp_eKUtG9JMPyexC1-hpWyWGaPYcZzkK7jb9OkPKd5CcNf6-2Xha7Mfbjz_PYuIaL1Ebf";
        private const string _cbcorporateUSHref = "https://corporatestore.example";
        private const string _cbcorporateCAHref = "https://corporatestore-ca.example";
        private const string _sustainabilityUSHref = "https://corporatestore.example/SustainableStory";
        private const string _sustainabilityCAHref = "https://corporatestore-ca.example/SustainableStory";
        
        /// <summary>
        /// Position in this list matters twice. OnInitializedAsync fills indices 1, 5, 6 and 7 by
        /// position, and BuildRenderTree puts the image on the left for even positions. Inserting,
        /// removing or reordering entries would therefore attach text to the wrong tile and flip
        /// image sides.
        /// </summary>
        private List<BrandCheckerboxTileContent> pageContent = new()
        {
            new BrandCheckerboxTileContent()
            {
                // Title, icon, icon size limits and image are passed unchanged to the tile
                // component. IconStyle is inline CSS that caps each icon separately, because the
                // icons differ in shape.
                Title = "World Class Brands",
                IconUri = new Uri("https://corporatestore.example/images/WhyDRAVOBEX/ic_1_world_class_brands.svg"),
                IconStyle = "max-height: 4rem; max-width: 4rem;",
                ImageUri = new Uri("https://corporatestore.example/images/WhyDRAVOBEX/World_Class_Brands.jpg"),
                Content = builder => builder.AddMarkupContent(0,
                    "<span><span class=\"fw-bold\">BRAVANIX</span>, the epitome of Seattle’s active lifestyle, makes iconic styles in high demand categories, engineered for exceptional versatility and designed to be our consumers’ favorite for their all day active life. \n" +
                    "<br>\n" +
                    "<span class=\"fw-bold\">CLIQUE</span>, the #1 Corporate Brand in Europe, adopted to North American colors, categories & sizing, designs and crafts everyday sportswear essentials featuring classic inspired looks that perform between work and play.\n" +
                    "</span>\n")
            },
            new BrandCheckerboxTileContent()
            {
                Title = "Always In Stock And Ready",
                IconUri = new Uri("https://corporatestore.example/images/WhyDRAVOBEX/ic_2_in_stock.svg"),
                IconStyle = "max-height: 6rem; max-width: 5rem;",
                ImageUri = new Uri("https://corporatestore.example/images/WhyDRAVOBEX/Always_In_Stock.jpg"),
            },
            new BrandCheckerboxTileContent()
            {
                Title = "World-Class Decoration",
                IconUri = new Uri("https://corporatestore.example/images/WhyDRAVOBEX/ic_3_world_class_decoration.svg"),
                IconStyle = "max-height: 4.5rem; max-width: 4.5rem;",
                ImageUri = new Uri("https://corporatestore.example/images/WhyDRAVOBEX/World_Class_Decoration.jpg"),
                Content = builder => builder.AddMarkupContent(0,
                    "<span>BravaNix’s Seattle Fulfillment Center sets the standard for the most discerning properties in decoration quality and accuracy all with one invoice.\n" +
                    "<span class=\"fw-bold\">Or, choose one of DRAVOBEX’s Certified Share Ship Decoration Partners at checkout to batch your orders to save time and freight costs.</span></span>\n")
            },
            new BrandCheckerboxTileContent()
            {
                Title = "E-Commerce Integration",
                IconUri = new Uri("https://corporatestore.example/images/WhyDRAVOBEX/ic_4_ecommerce_integration.svg"),
                IconStyle = "max-height: 4rem; max-width: 4rem;",
                ImageUri = new Uri("https://corporatestore.example/images/WhyDRAVOBEX/ECommerce_Integration.jpg"),
                Content = builder =>
                {
                    // Sequence numbers start again at 0 inside each fragment, because every
                    // RenderFragment is diffed on its own. They only need to stay fixed and unique
                    // within this one lambda.
                    builder.OpenElement(0, "span");
                    builder.AddMarkupContent(1, "Seamlessly integrate with us to save time and money for the most efficient order entry, order processing, decoration, and fulfillment services possible.\n");
                    builder.OpenElement(2, "span");
                    builder.AddAttribute(3, "class", "fw-bold");
                    builder.OpenElement(4, "a");
                    builder.AddAttribute(5, "target", "_blank");
                    // The PromoStandards link opens in a new tab. It is built as an element with a
                    // separate href attribute instead of inline markup, so the constant can be
                    // used.
                    builder.AddAttribute(6, "href", _promosHref);
                    builder.AddContent(7, "Click here");
                    builder.CloseElement();
                    builder.AddContent(8, " to find out about PromoStandards Web Services. Inquire about our other integration services by contacting ");
                    // The mail link is raw markup wrapped in an address element. It is appended
                    // inside the bold span, which is still open at this point.
                    builder.AddMarkupContent(9, "<address><a href=\"mailto:edi@corporatestore.example\">edi@corporatestore.example</a></address> to see how our solutions will make your e-commerce shine.");
                    builder.CloseElement();
                    builder.CloseElement();
                    // The closing newline goes after both spans are closed, so it sits outside the
                    // span.
                    builder.AddMarkupContent(10, "\n");
                }
            },
            new BrandCheckerboxTileContent()
            {
                Title = "Direct Fulfillment Services",
                IconUri = new Uri("https://corporatestore.example/images/WhyDRAVOBEX/ic_5_direct_fulfillment.svg"),
                IconStyle = "max-height: 5rem; max-width: 5rem;",
                ImageUri = new Uri("https://corporatestore.example/images/WhyDRAVOBEX/Direct_Fulfillment_Services.jpg"),
                Content = builder => builder.AddMarkupContent(0,
                    "<span>Integrate your Web Store or E-Commerce Program with us and we can decorate and deliver finished products directly to your customer. \n" +
                    "<span class=\"fw-bold\">No order minimums.</span> BravaNix will decorate and fulfill any size order. <span class=\"fw-bold\">Speed.</span> BravaNix’s scale ensures delivery to your customers fast. <span class=\"fw-bold\">Trust.</span>\n" +
                    "Proven direct fulfillment expertise with the largest and fastest growing e-commerce retailers in the world. <span class=\"fw-bold\">Get in touch with us today at <address><a href=\"mailto:business.development@corporatestore.example\">business.development@corporatestore.example</a></address></span></span>\n")
            },
            new BrandCheckerboxTileContent()
            {
                Title = "Share Ship To Certified Decorators",
                IconUri = new Uri("https://corporatestore.example/images/WhyDRAVOBEX/ic_6_share_ship.svg"),
                IconStyle = "max-height: 4rem; max-width: 4.5rem;",
                ImageUri = new Uri("https://corporatestore.example/images/WhyDRAVOBEX/Share_Ship.jpg"),
            },
            new BrandCheckerboxTileContent()
            {
                Title = "Sustainability And Responsibility",
                IconUri = new Uri("https://corporatestore.example/images/sustainability/SustainabilityTree_Blue_NoText.svg"),
                IconStyle = "max-height: 4.25rem; max-width: 3rem;",
                ImageUri = new Uri("https://corporatestore.example/images/sustainability/Sustainability_and_Responsibility.jpg"),
            },
            new BrandCheckerboxTileContent()
            {
                Title = "Explore And Order",
                IconUri = new Uri("https://corporatestore.example/images/WhyDRAVOBEX/ic_8_explore_orders.svg"),
                IconStyle = "max-height: 3.5rem; max-width: 3.5rem;",
                ImageUri = new Uri("https://corporatestore.example/images/WhyDRAVOBEX/Explore_Orders.jpg"),
            }
        };

        /// <summary>
        /// Renders the hero banner as one static markup block, then one BrandCheckerboxTile per
        /// entry in pageContent. The tile text comes from each entry's Content, so whatever
        /// OnInitializedAsync assigned is what appears.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0,
                "<div class=\"row d-sm-block position-relative mb-xl-5\"><img class=\"w-100\" src=\"images/WhyDRAVOBEX/hero_why_cb.jpg\">\n" +
                "<div class=\"position-absolute hero-text-container\"><span>WHY CHOOSE BRAVANIX?</span>\n" +
                "<span>The DRAVOBEX Platform: Category Leading Products + Strategic Solutions Designed for Your Success</span></div></div>");

            // Counts tiles so their sides alternate: index 0 has its image on the left, 1 on the
            // right, 2 on the left, and so on through index 7.
            int tileIndex = 0;
            foreach (var content in pageContent)
            {
                // Every loop pass reuses sequence numbers 1 to 7 for its component and attributes.
                // The loop always emits the same frame shape, so the diff matches tiles by their
                // order in the list.
                builder.OpenComponent<BrandCheckerboxTile>(1);
                builder.AddAttribute(2, "Title", content.Title);
                builder.AddAttribute(3, "IconUri", content.IconUri);
                builder.AddAttribute(4, "IconStyle", content.IconStyle);
                builder.AddAttribute(5, "ImageUri", content.ImageUri);
                builder.AddAttribute(6, "JustifyImageLeft", tileIndex % 2 == 0);
                // Each tile's ChildContent is a new fragment that calls content.Content when
                // rendered, so the tile shows whatever fragment the entry holds at that moment.
                builder.AddAttribute(7, "ChildContent", new RenderFragment(childBuilder => childBuilder.AddContent(8, content.Content)));
                builder.CloseComponent();
                tileIndex++;
            }
        }

        /// <summary>
        /// Runs once before the first render and fills the four tiles whose text needs the injected
        /// _appState. A field initializer cannot read _appState, so these fragments are built here.
        /// Country is not read here: every fragment calls GetCurrentCustomerAccount when it
        /// renders. A country of "US" picks the US links and label, and any other value, including
        /// an empty one, picks the CA ones.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // One anchor fragment is shared by tiles 1, 5 and 7. Each use renders a fresh anchor
            // that opens the country's corporate store in a new tab.
            RenderFragment corporateAnchorTag = builder =>
            {
                builder.OpenElement(0, "a");
                builder.AddAttribute(1, "target", "_blank");
                // The account is looked up twice per render, once for the href and once for the
                // visible label, so both come from the same country test.
                builder.AddAttribute(2, "href", _appState.CustomerAccountState.GetCurrentCustomerAccount().Country == "US" ? _cbcorporateUSHref : _cbcorporateCAHref);
                builder.AddContent(3, _appState.CustomerAccountState.GetCurrentCustomerAccount().Country == "US" ? "CorporateStore.example" : "CorporateStore-CA.example");
                builder.CloseElement();
            };
            
            // Index 1 is the stock-availability tile. The corporate store link is nested inside
            // the bold span before the inventory sentence.
            pageContent.ElementAt(1).Content = builder =>
            {
                builder.OpenElement(0, "span");
                builder.AddMarkupContent(1, "\nBravaNix maintains a full stock of products on the shelf year round, ready for immediate fulfillment to ensure your store, events, and programs thrive.\n<br>\n");
                builder.OpenElement(2, "span");
                builder.AddAttribute(3, "class", "fw-bold");
                // A RenderFragment passed to AddContent renders in place, so the shared anchor
                // appears inside this bold span.
                builder.AddContent(4, corporateAnchorTag);
                builder.AddContent(5, " displays real-time inventory in all warehouses with full transparency, even for future deliveries.");
                builder.CloseElement();
                builder.CloseElement();
            };
            
            // Index 5 is the Share Ship tile. Its PDF link and the corporate store link both
            // depend on the account's country.
            pageContent.ElementAt(5).Content = builder =>
            {
                builder.OpenElement(0, "span");
                builder.AddMarkupContent(1, "\nBravaNix’s Share Ship program empowers corporate customers to conduct business with trusted, certified decorators powered by BravaNix’s same day shipping and free ground freight.\n");
                builder.OpenElement(2, "span");
                builder.AddAttribute(3, "class", "fw-bold");
                builder.AddContent(4, "Available from all three Distribution Centers. You can find out more ");
                builder.OpenElement(5, "a");
                builder.AddAttribute(6, "target", "_blank");
                // Picks the US or CA Share Ship PDF using the same "US" test as the corporate
                // anchor, so the two links on this tile agree.
                builder.AddAttribute(7, "href", _appState.CustomerAccountState.GetCurrentCustomerAccount().Country == "US" ? _shareShipUSHref : _shareShipCAHref);
                builder.AddContent(8, "here");
                builder.CloseElement();
                builder.AddContent(9, " or start ordering on ");
                // The shared anchor is placed mid-sentence between two plain text runs, all inside
                // the bold span opened at sequence 2.
                builder.AddContent(10, corporateAnchorTag);
                builder.AddContent(11, " and select a Share Ship partner at checkout.");
                builder.CloseElement();
                builder.CloseElement();
            };
            
            // Index 6 is the sustainability tile. Its four bold-labelled points are static markup,
            // and only the trailing link varies by country.
            pageContent.ElementAt(6).Content = builder =>
            {
                builder.OpenElement(0, "span");
                builder.AddMarkupContent(1,
                    "\nBravaNix is committed to sustainability, creating long lasting product through sustainable production practices in four areas:\n" +
                    "<span class=\"fw-bold\">Sustainable Products</span> utilizing recycled and sustainable materials in over 100 styles.\n" +
                    "<span class=\"fw-bold\">Sustainable Operations</span> eliminate all air-freight from the supply chain.\n" +
                    "<span class=\"fw-bold\">Sustainable Production</span> utilizes the well-established AMFORI-BSCI Platform to insure Social Responsibility throughout the Supply Chain.\n" +
                    "<span class=\"fw-bold\">Sustainable Packaging</span> now made from Post-Consumer Recycled materials.\n" +
                    "<br>For more information ");
                builder.OpenElement(2, "a");
                builder.AddAttribute(3, "target", "_blank");
                // Sends "US" accounts to the US sustainability page and all others to the CA page.
                // The link opens in a new tab.
                builder.AddAttribute(4, "href", _appState.CustomerAccountState.GetCurrentCustomerAccount().Country == "US" ? _sustainabilityUSHref : _sustainabilityCAHref);
                builder.AddContent(5, "Click here");
                builder.CloseElement();
                builder.AddMarkupContent(6, " to go our Sustainability page.\n");
                builder.CloseElement();
                // This newline is added after the outer span closes, matching the trailing newline
                // used by the e-commerce tile.
                builder.AddMarkupContent(7, "\n");
            };
            
            // Index 7 is the explore-and-order tile. It opens with the shared corporate store
            // anchor, followed by static markup listing what the store offers.
            pageContent.ElementAt(7).Content = builder =>
            {
                builder.OpenElement(0, "span");
                builder.AddContent(1, corporateAnchorTag);
                builder.AddMarkupContent(2,
                    " is your always-on, one-stop shop for everything BravaNix has to offer.\n" +
                    "<span class=\"fw-bold\">Browse</span> and view all BravaNix products and content.\n" +
                    "<span class=\"fw-bold\">Download</span> product images available for every BravaNix style.\n" +
                    "<span class=\"fw-bold\">Check</span> real-time inventory and pricing.\n" +
                    "<span class=\"fw-bold\">Place and track</span> orders from your nearest warehouse.\n");
                builder.CloseElement();
            };
        }

        /// <summary>
        /// Holds one tile's description for the page. All members are init-only except Content,
        /// because OnInitializedAsync assigns Content after the list is built.
        /// </summary>
        private class BrandCheckerboxTileContent
        {
            public string Title { get; init; } = null!;
            public string? Subtitle { get; init; }
            public Uri IconUri { get; init; } = null!;
            public string IconStyle { get; init; } = null!;
            public Uri ImageUri { get; init; } = null!;
            /// <summary>
            /// Content is settable and nullable. Four entries get it in OnInitializedAsync, so it
            /// is null until then.
            /// </summary>
            public RenderFragment? Content { get; set; }
        }
    }
}
