/*
 * Builds a 1,000,000 purchase financed at 75% LTV and a 6% annual rate over 360 months with a
 * five-year hold, then prints the loan amount, monthly payment, disposition balance and each
 * yearly amortization row.
 */
using System;
using System.Data;

namespace ixtaRix
{
    public class Program
    {
        public static void Main()
        {
            Real_Estates re = new Real_Estates
            {
                FM_purchasePrice = 1000000,
                FM_financingLTV = 0.75,
                FM_IR = 0.06,
                FM_term = 360,
                HoldPeriod = 5
            };

            Console.WriteLine("Loan amount: {0:N2}", re.Fm_LoanAmount);
            Console.WriteLine("Monthly payment: {0:N2}", re.Fm_PMT);
            Console.WriteLine("Balance at disposition: {0:N2}", re.FM_DisposingMortageBalance);

            // The column names must match those the yearly table defines, spelling included, or
            // the DataRow indexer throws.
            foreach (DataRow dr in re.FM_YearlyAmortizationTable.Rows)
            {
                Console.WriteLine("{0}: interest {1:N2}, principal {2:N2}, balance {3:N2}", dr["Year"], dr["Interest"], dr["ScheduledPrinicipal"], dr["MortgageBalance"]);
            }
        }
    }
}
