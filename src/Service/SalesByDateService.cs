using EltaLix.Configuration;
using EltaLix.Model;
using System.Net.Http.Json;

namespace EltaLix.Service
{
    public class SalesByDateService
    {
        HttpClient httpClient;
        public SalesByDateService()
        {
            httpClient = new HttpClient();
        }

        // Gets a date range report of all transactions
        public async Task<SalesByDateReport> GetSalesByDateReport(Int16 StoreNum, DateTime StartDateTime, DateTime EndDateTime)
        {
            string Url = Config.Url + "/SalesByDateReport";

            // yyyyMMddHHmmss gives 14 digits on a 24-hour clock, so 2:05:09 PM ends in 140509.
            Url += $"/{StoreNum}/{StartDateTime.ToString("yyyyMMddHHmmss")}/{EndDateTime.ToString("yyyyMMddHHmmss")}";

            //Sends get request to the proper api endpoint
            var response = await httpClient.GetAsync(Url);

            // Returned with zero totals and StoreNum 1 when the request fails.
            SalesByDateReport report = new SalesByDateReport();

            // If the request was successful then it will unpack the list given by the api
            if (response.IsSuccessStatusCode)
            {
                report = await response.Content.ReadFromJsonAsync<SalesByDateReport>();

                // Derived after deserializing and overwrites any server value, e.g. tax 1.20 +
                // 0.30 + 0 gives 1.50.
                report.Taxes = report.Tax1 + report.Tax2 + report.Tax3;
                report.TotalTender = report.TenderTotals.Sum(p => p.Value);
                // The dates echo the request, not the response.
                report.StartDate = StartDateTime;
                report.EndDate = EndDateTime;
            }

            return report;
        }
    }
}
