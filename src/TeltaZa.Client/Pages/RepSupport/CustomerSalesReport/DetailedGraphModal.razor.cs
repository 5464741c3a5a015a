/*
 * Builds the sales views of a customer account modal from the account's sales cubes and can export
 * them as a PDF. OnInitializedAsync checks the account, imports the page's JavaScript module, and
 * then fills three datasets through the Graph helpers: yearly table rows with their columns,
 * quarterly chart data and month-by-year series. DownloadPDFAsync uses that module to read the two
 * rendered charts, posts them with the account details and the yearly figures, and saves the
 * returned bytes through the module. DisposeAsync releases the module, which is the only state
 * shared across these steps.
 */
using ApexCharts;
using Blazored.Modal;
using Blazored.Modal.Services;
using TeltaZa.Client.Shared.Table;
using ApexCharts;
using TeltaZa.Shared.Models.Account;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using BlazorInputMask;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System.Text.Json;
using System.Net.Http.Json;

namespace TeltaZa.Client.Pages.RepSupport.CustomerSalesReport
{
    public partial class DetailedGraphModal : ComponentBase, IAsyncDisposable
    {
        [CascadingParameter] public BlazoredModalInstance blazoredModal { get; set; }

        [Parameter]
        public SAPExtranetsFullAccountAccessList SAPAccount { get; set; }

        [Inject] IJSRuntime JSRuntime { get; set; }
        [Inject] private HttpClient httpClient { get; set; }
        /// <summary>
        /// Stays null until the import in OnInitializedAsync completes, so DownloadPDFAsync and
        /// DisposeAsync both check it before use.
        /// </summary>
        private IJSObjectReference _graphModule;

        /// <summary>
        /// Only the country code "CA" gives CAD, while any other code or a null account gives USD.
        /// The interpolated column labels read it once, when InitializeYearlySales builds them.
        /// </summary>
        private string CurrencyType => SAPAccount?.CountryCode == "CA" ? "CAD" : "USD";

        // Table Properties
        private readonly RowProps<DatapointByDate> SalesByYearTableProps = new RowProps<DatapointByDate> { Key = Datapoint => Datapoint.Date.ToShortDateString() };

        // Year over Year Table Data
        private List<DatapointByDate> YearlySales;
        /// <summary>
        /// Amounts are formatted with "0", so 1234.56 shows as 1235, rounded with no group
        /// separators.
        /// </summary>
        private List<Column<DatapointByDate>> SalesColumns;

        // Quarterly Sales Graph Data and Configuration
        private ApexChartOptions<DatapointByDate> QuarterlySalesChartOptions;
        private List<DatapointByDate> QuarterlySales;

        // Monthly Sales Data and Configuration
        private ApexChartOptions<DatapointByDate> MonthByYearSalesChartOptions;
        private SeriesStroke MonthByYearSalesStroke = new SeriesStroke
        {
            Width = 2,
        };
        private List<DatasetByYear> MonthByYearSales;


        // Init Data
        private void InitializeYearlySales(SAPExtranetsFullAccountAccessList SAPAccount)
        {
            // DownloadPDFAsync serializes this same list, so the PDF's year rows come in the
            // reversed order set below.
            YearlySales = Graph.AggregateCubeDataByYear(SAPAccount.SalesCubes);
            // Yearly Sales Table Data

            // To align with apex charts axis's
            YearlySales.Reverse();

            SalesColumns = new List<Column<DatapointByDate>>()
            {
                new Column<DatapointByDate>()
                {
                    Label = "Year",
                    HeaderClass = "fw-bold",
                    Value = (DatapointByDate datapoint) => datapoint.Date.Year.ToString()
                },

                new Column<DatapointByDate>()
                {
                    Label = $"Net Sales ({CurrencyType})",
                    HeaderClass = "fw-bold text-end",
                    Class = "text-end",
                    Value = (DatapointByDate datapoint) => datapoint.Subtotal.ToString("0")
                },

                new Column<DatapointByDate>()
                {
                    Label = $"Total Invoiced ({CurrencyType})",
                    HeaderClass = "fw-bold text-end",
                    Class = "text-end",
                    Value = (DatapointByDate datapoint) => datapoint.Total.ToString("0")
                }
            };
        }
        private void InitializeQuarterlySales(SAPExtranetsFullAccountAccessList SAPAccount)
        {
            QuarterlySalesChartOptions = Graph.CreateQuarterlySalesOptions(SAPAccount.CountryCode);
            QuarterlySales = Graph.AggregateCubeDataByQuarter(SAPAccount.SalesCubes);
        }

        /// <summary>
        /// Maps the month to its quarter, so a date in May 2021 gives "2021 Q2". The default arm
        /// cannot be reached by a DateTime, since its Month is always 1 to 12.
        /// </summary>
        private string DateToQuarterString(DatapointByDate Datapoint)
        {
            return Datapoint.Date.Month switch
            {
                1 or 2 or 3 => $"{Datapoint.Date.Year} Q1",
                4 or 5 or 6 => $"{Datapoint.Date.Year} Q2",
                7 or 8 or 9 => $"{Datapoint.Date.Year} Q3",
                10 or 11 or 12 => $"{Datapoint.Date.Year} Q4",
                _ => throw new Exception("Invalid date provided to DateToQuarterString.")
            };
        }

        private void InitializeMonthByYear(SAPExtranetsFullAccountAccessList SAPAccount)
        {
            MonthByYearSalesChartOptions = Graph.CreateMonthlySalesOptions(SAPAccount.CountryCode);
            MonthByYearSales = Graph.AggregateCubeDataByMonthAndYear(SAPAccount.SalesCubes);
        }

        private async Task DownloadPDFAsync()
        {
            // A download requested before the module import finishes does nothing.
            if (_graphModule == null)
            {
                return;
            }

            // The two container names are passed to the module, and the strings it returns are
            // sent as Chart1 and Chart2.
            var chart1SVG = await _graphModule.InvokeAsync<string>("getGraphElementChildSVG", "QuarterlySalesChartContainer");
            var chart2SVG = await _graphModule.InvokeAsync<string>("getGraphElementChildSVG", "MonthByYearSalesChartContainer");


            // The pairs are posted as form-urlencoded fields. YearData is a JSON array of objects
            // with Year, SubTotal and Total properties.
            List<KeyValuePair<string, string>> payloadDictionary = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("AccountName", SAPAccount.AccountName),
                new KeyValuePair<string, string>("Address", SAPAccount.Address1),
                new KeyValuePair<string, string>("SAPNumber", SAPAccount.SAPNumber),
                new KeyValuePair<string, string>("CityState", $"{SAPAccount.City}, {SAPAccount.State} {SAPAccount.PostalCode} {SAPAccount.CountryCode}"),
                new KeyValuePair<string, string>("YearData", JsonSerializer.Serialize(YearlySales.Select(x => new { Year = x.Date.Year, SubTotal = x.Subtotal, Total = x.Total }).ToList())),
                new KeyValuePair<string, string>("Chart1", chart1SVG),
                new KeyValuePair<string, string>("Chart2", chart2SVG)
            };

            // On a non-success status no file is saved and the method simply returns.
            HttpResponseMessage response = await httpClient.PostAsync("apis/crm/YOYPDF", new FormUrlEncodedContent(payloadDictionary));

            if (response.IsSuccessStatusCode)
            {
                var fileBytes = await response.Content.ReadAsByteArrayAsync();
                // The PDF bytes are Base64-encoded so they pass to JavaScript as a string, and the
                // file is named after the account.
                var fileContent = Convert.ToBase64String(fileBytes);

                await _graphModule.InvokeVoidAsync("saveAsFile", SAPAccount.AccountName + ".pdf", fileContent);
            }
        }



        protected override async Task OnInitializedAsync()
        {
            if (SAPAccount == null)
            {
                // Throwing here means that neither the module import nor the data setup runs.
                throw new ArgumentNullException(nameof(SAPAccount), "SAPAccount cannot be null on modal initialization.");
            }

            // This await yields, so Blazor can render the component once before the three datasets
            // below are assigned, and they are still null during that render.
            _graphModule = await JSRuntime.InvokeAsync<IJSObjectReference>("import", "./Pages/RepSupport/CustomerSalesReport/DetailedGraphModal.razor.js");

            InitializeYearlySales(SAPAccount);
            InitializeQuarterlySales(SAPAccount);
            InitializeMonthByYear(SAPAccount);
        }

        /// <summary>
        /// The module reference exists only if the import succeeded, hence the null check before
        /// disposing it.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (_graphModule != null)
            {
                await _graphModule.DisposeAsync();
            }
        }
    }
}
