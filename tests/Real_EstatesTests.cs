/*
 * Pins the loan math of Real_Estates with xUnit. Each test builds the same 1,000,000 purchase at
 * 75% LTV and 6% through Loan, varying only the term or hold period. The tests check the loan
 * amount, payment, monthly and yearly schedules and disposition balance. Missing inputs are
 * expected to give zero or a null table, not an exception, and results must follow later property
 * changes.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace ixtaRix.Tests
{
    // Expected figures come from the annuity formula: payment = L * r / (1 - (1 + r)^-n), with
    // r = annual rate / 12, and interest = r * opening balance.
    public class Real_EstatesTests
    {
        /// <summary>
        /// The nullable defaults let a test pass null for term or hold while every other input
        /// stays fixed.
        /// </summary>
        private static Real_Estates Loan(double? term = 360, double? hold = 5)
        {
            return new Real_Estates { FM_purchasePrice = 1000000, FM_financingLTV = 0.75, FM_IR = 0.06, FM_term = term, HoldPeriod = hold };
        }

        [Fact]
        public void LoanAmountIsPriceTimesLtvElseZero()
        {
            Assert.Equal(750000, Loan().Fm_LoanAmount, 6);
            Assert.Equal(0, new Real_Estates { FM_purchasePrice = 1000000 }.Fm_LoanAmount);
        }

        [Fact]
        public void PaymentIsNegativeAnnuityElseZero()
        {
            // A 750000 loan at r = 0.005 over 360 months gives 4496.63, and the test expects the
            // payment with a negative sign.
            Assert.Equal(-4496.63, Loan().Fm_PMT, 2);
            Assert.Equal(0, Loan(term: null).Fm_PMT);
            Assert.Equal(0, new Real_Estates { FM_purchasePrice = 1000000, FM_financingLTV = 0.75, FM_term = 360 }.Fm_PMT);
        }

        [Fact]
        public void MonthlyScheduleChainsBalancesToZero()
        {
            DataTable t = Loan().FM_MontlyAmortizationTable;

            Assert.Equal(360, t.Rows.Count);
            // In the first month, 0.005 * 750000 = 3750 goes to interest, leaving 4496.63 - 3750 =
            // 746.63 of principal.
            Assert.Equal(3750, (double)t.Rows[0]["Interest"], 6);
            Assert.Equal(746.63, (double)t.Rows[0]["ScheduledPrinicipal"], 2);
            for (int i = 1; i < t.Rows.Count; i++)
            {
                Assert.Equal(i + 1, (int)t.Rows[i]["Month"]);
                Assert.Equal((double)t.Rows[i - 1]["EndingBalance"], (double)t.Rows[i]["BeginningBalance"]);
            }
            Assert.Equal(0, (double)t.Rows[359]["EndingBalance"], 6);
            Assert.Null(Loan(term: null).FM_MontlyAmortizationTable);
        }

        [Fact]
        public void YearlyScheduleTotalsYearsAndClosesPartialYear()
        {
            // A 66-month term is five full years plus six months, so the yearly table should have
            // six rows, with the last one closing the balance at zero.
            DataTable t = Loan(term: 66).FM_YearlyAmortizationTable;

            Assert.Equal(6, t.Rows.Count);
            Assert.Equal("Year 1", t.Rows[0]["Year"]);
            Assert.Equal(631335.53, (double)t.Rows[0]["MortgageBalance"], 2);
            Assert.Equal(41771.99, (double)t.Rows[0]["Interest"], 2);
            Assert.Equal(118664.47, (double)t.Rows[0]["ScheduledPrinicipal"], 2);
            Assert.Equal("Year 6", t.Rows[5]["Year"]);
            Assert.Equal(0, (double)t.Rows[5]["MortgageBalance"]);
            Assert.Equal(750000, t.Rows.Cast<DataRow>().Sum(r => (double)r["ScheduledPrinicipal"]), 6);
        }

        [Fact]
        public void DisposingBalanceFollowsHoldPeriod()
        {
            Assert.Equal(697907.68, Loan().FM_DisposingMortageBalance, 2);
            // With no hold period, the expected figure is 750000 - 746.63, the balance after the
            // first month.
            Assert.Equal(749253.37, Loan(hold: null).FM_DisposingMortageBalance, 2);
            // A 40-year hold outlasts the 66-month term, so the expected balance is the paid-off
            // zero.
            Assert.Equal(0, Loan(term: 66, hold: 40).FM_DisposingMortageBalance, 6);
            Assert.Equal(0, Loan(hold: 0).FM_DisposingMortageBalance);
            Assert.Equal(0, Loan(term: null).FM_DisposingMortageBalance);
        }

        [Fact]
        public void SchedulesFollowInputChanges()
        {
            Real_Estates re = Loan();
            Assert.Equal(697907.68, re.FM_DisposingMortageBalance, 2);

            // A price of 1,200,000 lifts the loan to 900000, so first-month interest becomes 4500
            // and the yearly principal sums to 900000.
            re.FM_purchasePrice = 1200000;
            Assert.Equal(837489.21, re.FM_DisposingMortageBalance, 2);
            Assert.Equal(4500, (double)re.FM_MontlyAmortizationTable.Rows[0]["Interest"], 6);
            Assert.Equal(900000, re.FM_YearlyAmortizationTable.Rows.Cast<DataRow>().Sum(r => (double)r["ScheduledPrinicipal"]), 6);

            re.FM_term = 120;
            Assert.Equal(120, re.FM_MontlyAmortizationTable.Rows.Count);
            Assert.Equal(10, re.FM_YearlyAmortizationTable.Rows.Count);
        }
    }
}
