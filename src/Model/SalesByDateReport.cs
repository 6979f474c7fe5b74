/*
 * Carries the totals of a sales-by-date report as read from the server's JSON. SalesByDateService
 * fills most fields from the response, then derives Taxes and TotalTender and copies in the
 * requested start and end times. SalesByDateReportResult is a separate row of three text columns.
 */
using EltaLix.Common;
using EltaLix.Service;
using System.Collections.Generic;

namespace EltaLix.Model
{
    public class SalesByDateReport
    {
        /// <summary>
        /// Defaults to 1. When the request fails, SalesByDateService returns a fresh report, so
        /// this default and zero totals are what the caller sees.
        /// </summary>
        public int StoreNum { get; set; } = 1;
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public decimal DepartmentSales { get; set; }
        public decimal CashingFees { get; set; }
        public decimal HashSaleFees { get; set; }
        public decimal TransactionFeeTotal { get; set; }
        public decimal TransactionDiscountTotal { get; set; }
        public decimal NetSales { get; set; }
        public decimal Tax1 { get; set; }
        public decimal Tax2 { get; set; }
        public decimal Tax3 { get; set; }
        public decimal TotalSales { get; set; }
        public decimal LotteryTotal { get; set; }
        public decimal LottoTotal { get; set; }
        public decimal EmployeeLoanTotal { get; set; }
        public decimal OwnerLoanTotal { get; set; }
        public int NumTransactions { get; set; }
        /// <summary>
        /// Decimal, unlike NumTransactions, so fractional counts are kept.
        /// </summary>
        public decimal NumItemsSold { get; set; }
        public decimal SafeDrop { get; set; }
        public decimal GiftPurchases { get; set; }
        public decimal Taxable { get; set; }
        public decimal NonTaxable { get; set; }
        public decimal TaxExempt { get; set; }
        public decimal Tax1Taxable { get; set; }
        public decimal Tax2Taxable { get; set; }
        public decimal Tax3Taxable { get; set; }
        public decimal LineDiscountTotal { get; set; }
        public decimal DeletedAmount { get; set; }
        public decimal DeletedQuantity { get; set; }
        public decimal TransFeeHashFee { get; set; }
        public decimal TransFeeRestockFee { get; set; }
        public decimal TransFeeLayawayFee { get; set; }
        public decimal TransFeeLayawayCancelFee { get; set; }
        public decimal TransFeeTransactionFee { get; set; }
        public decimal TransFeePinPadFee { get; set; }
        public decimal TransFeeSurchargeFee { get; set; }
        public decimal Fees { get; set; }
        public decimal TotalReturns { get; set; }
        public decimal TotalRefunds { get; set; }
        public decimal TotalVoids { get; set; }
        /// <summary>
        /// Overwritten after deserialization with Tax1 + Tax2 + Tax3; for example 1.50 + 0.25 +
        /// 0.00 gives 1.75.
        /// </summary>
        public decimal Taxes { get; set; }
        /// <summary>
        /// Overwritten with the sum of the TenderTotals values, so an empty dictionary gives 0.
        /// </summary>
        public decimal TotalTender { get; set; }
        /// <summary>
        /// Keyed by string and initialized empty, so the sum has a dictionary to read when nothing
        /// is filled in; for example values 20.00 and 15.50 give TotalTender 35.50.
        /// </summary>
        public Dictionary<string, decimal> TenderTotals { get; set; } = new Dictionary<string, decimal>();
    }

    public class SalesByDateReportResult
    {
        /// <summary>
        /// Each column starts as an empty string, not null.
        /// </summary>
        public string ColumnLeft { get; set; } = "";
        public string ColumnMid { get; set; } = "";
        public string ColumnRight { get; set; } = "";
    }
}
