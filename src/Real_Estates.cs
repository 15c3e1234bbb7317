/*
 * Builds a commercial mortgage model from purchase price, loan-to-value, annual rate and term, and
 * exposes the loan amount, monthly payment, and monthly and yearly amortization schedules derived
 * from them. The schedules are cached in private DataTables and built lazily by
 * CalculateFirstAmortizations the first time either table property is read. Setting price, rate,
 * term or loan-to-value to a new value discards both cached tables, so the next read recomputes
 * them from current inputs. The disposing balance looks up the month at the end of the hold period
 * in the monthly schedule. Most getters swallow exceptions and return 0 or null instead.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace ixtaRix
{
    public class Real_Estates
    {
        private double _fm_LoanAmount;
        private double _fm_PMT;
        /// <summary>
        /// Holds the last balance computed by the FM_DisposingMortageBalance getter; each read
        /// recomputes and overwrites it.
        /// </summary>
        private double _FM_DisposingMortageBalance;
        /// <summary>
        /// A null cached schedule means the next read of its property rebuilds both tables; input
        /// setters reset both to null together.
        /// </summary>
        private DataTable _FM_MontlyAmortizationTable = null;
        private DataTable _FM_YearlyAmortizationTable = null;

        #region Commercial_Mortage_Financing

        /// <summary>
        /// Inputs are nullable so that an unset value can be told apart from zero; the derived
        /// getters return 0 or build nothing while a required input is null.
        /// </summary>
        private double? _FM_purchasePrice, _FM_loanFees, _FM_acquisitionCosts;
        private double? _FM_IR, _FM_term, _FM_amortization;
        private Int32? _FM_FV;
        private Boolean? _FM_acquisitionCostsCapitalized;
        private double? _FM_financingLTV, _HoldPeriod;

        public double Fm_LoanAmount
        {
            get
            {
                try
                {
                    // Loan-to-value is used as a fraction, so a 1,000,000 price at 0.8 gives an
                    // 800,000 loan; either input missing gives 0.
                    return (FM_purchasePrice != null && FM_financingLTV != null)? (double)(FM_purchasePrice * FM_financingLTV):0;
                }
                catch (Exception) { return 0; }
            }
            set { if (_fm_LoanAmount != value) { _fm_LoanAmount = value; } }
        }

        public double Fm_PMT
        {
            get
            {
                if (FM_IR != null && FM_term != null)
                {
                    try
                    {
                        // The annual rate is split into monthly periods and the term counts
                        // monthly payments. Pmt returns a negative number for a positive loan,
                        // e.g. 800,000 at 0.06 over 360 months gives about -4,796.40, and the
                        // schedule's formulas rely on that sign.
                        return Financial.Pmt((double)FM_IR / 12, (double)FM_term, Fm_LoanAmount, 0, DueDate.EndOfPeriod);
                    }
                    catch (Exception)
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            set { if (_fm_PMT != value) { _fm_PMT = value; } }
        }

        public double FM_DisposingMortageBalance
        {
            get
            {
                try
                {
                    // Reading the table property may build the schedule first; it stays null only
                    // when it cannot be built, e.g. while FM_term is null.
                    if(FM_MontlyAmortizationTable == null)return 0;

                    Int32 i = 1, j = 1, ii, Months;

                    ii = (i - j) >= 0 ? (i - j) : 12 - i + j;
                    // The hold period in years becomes a month number, truncated to whole years: a
                    // hold period of 5 or 5.7 both give month 60. With no hold period the first
                    // month's balance is used.
                    Months = HoldPeriod == null ? 1 : (12 * (int)HoldPeriod) + ii;

                    // A hold period longer than the loan term falls back to the final row's ending
                    // balance instead of failing the lookup.
                    if (Months > FM_MontlyAmortizationTable.Rows.Count)
                    {
                        _FM_DisposingMortageBalance = Double.Parse(FM_MontlyAmortizationTable.Rows[FM_MontlyAmortizationTable.Rows.Count - 1]["EndingBalance"].ToString());
                    }
                    else
                    {
                        // Month numbers are unique in the schedule, so the filter matches exactly
                        // one row when Months is within range.
                        _FM_DisposingMortageBalance = (double)FM_MontlyAmortizationTable.Select("Month = " + Months.ToString())[0]["EndingBalance"];
                    }

                    return _FM_DisposingMortageBalance;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            set { if (_FM_DisposingMortageBalance != value) { _FM_DisposingMortageBalance = value; } }
        }

        public DataTable FM_MontlyAmortizationTable
        {
            get
            {
                try
                {
                    // The schedule is rebuilt when it is missing or has no rows. Setting an input
                    // it is built from drops it, so the next read rebuilds it.
                    if (_FM_MontlyAmortizationTable == null || (_FM_MontlyAmortizationTable != null && _FM_MontlyAmortizationTable.Rows.Count == 0))
                    {
                        this.CalculateFirstAmortizations();
                    }

                    return _FM_MontlyAmortizationTable;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            set { if (_FM_MontlyAmortizationTable != value) { _FM_MontlyAmortizationTable = value; } }
        }

        public DataTable FM_YearlyAmortizationTable
        {
            get
            {
                // Unlike the monthly property, an empty yearly table is not rebuilt here; only
                // null triggers it. Rebuilding regenerates both tables together.
                if (_FM_YearlyAmortizationTable == null)
                {
                    this.CalculateFirstAmortizations();
                }

                return _FM_YearlyAmortizationTable;
            }
            set { if (_FM_YearlyAmortizationTable != value) { _FM_YearlyAmortizationTable = value; } }
        }

        public void CalculateFirstAmortizations()
        {
            Int32 i;

            try
            {
                double balance;
                DataRow dr;
                DataRow dr2;

                // Without a term nothing is built and both cached tables keep their current value,
                // which after an input change is null.
                if (FM_term != null)
                {
                    _FM_MontlyAmortizationTable = new System.Data.DataTable();
                    _FM_MontlyAmortizationTable.Columns.Add("Month", typeof(Int32));
                    _FM_MontlyAmortizationTable.Columns.Add("ExtraPaydown", typeof(double));
                    _FM_MontlyAmortizationTable.Columns.Add("PreviosEndingBalance", typeof(double));
                    _FM_MontlyAmortizationTable.Columns.Add("BeginningBalance", typeof(double));
                    _FM_MontlyAmortizationTable.Columns.Add("Rate", typeof(double));
                    // Interest, principal and ending balance are expression columns, so the
                    // DataTable computes them when a row is added and the loop can read them back
                    // straight away.
                    _FM_MontlyAmortizationTable.Columns.Add("Interest", typeof(double), "(Rate/12)*BeginningBalance");
                    _FM_MontlyAmortizationTable.Columns.Add("ScheduledPayment", typeof(double));
                    // Negating the negative Pmt result gives the positive payment. Continuing the
                    // 800,000 example: month 1 interest is 0.06/12 × 800,000 = 4,000, principal is
                    // 4,796.40 - 4,000 = 796.40, and the ending balance is 799,203.60.
                    _FM_MontlyAmortizationTable.Columns.Add("ScheduledPrinicipal", typeof(double), "-ScheduledPayment - Interest");
                    // Clamping at zero keeps a final payment that overshoots the remaining balance
                    // from producing a negative ending balance.
                    _FM_MontlyAmortizationTable.Columns.Add("EndingBalance", typeof(double), "IIF((BeginningBalance - ScheduledPrinicipal) < 0, 0, BeginningBalance - ScheduledPrinicipal)");

                    _FM_YearlyAmortizationTable = new DataTable();
                    _FM_YearlyAmortizationTable.Columns.Add("YearNo", typeof(Int32));
                    _FM_YearlyAmortizationTable.Columns.Add("Year", typeof(string));
                    _FM_YearlyAmortizationTable.Columns.Add("Interest", typeof(double));
                    _FM_YearlyAmortizationTable.Columns.Add("MortgageBalance", typeof(double));
                    _FM_YearlyAmortizationTable.Columns.Add("ScheduledPrinicipal", typeof(double));

                    balance = 0;
                    int year = 1;
                    double interest = 0;
                    double principal = 0;

                    // Month 1 is added before the loop so its balance seeds the loop; it is added
                    // even when the term is 0.
                    dr = _FM_MontlyAmortizationTable.NewRow();
                    dr["Month"] = 1;
                    dr["Rate"] = _FM_IR;
                    dr["PreviosEndingBalance"] = Fm_LoanAmount;
                    dr["BeginningBalance"] = Fm_LoanAmount;
                    dr["ScheduledPayment"] = Fm_PMT;
                    _FM_MontlyAmortizationTable.Rows.Add(dr);

                    // Month 1's interest and principal count toward the first yearly row.
                    interest += (double)dr["Interest"];
                    balance = (double)dr["EndingBalance"];
                    principal += (double)dr["ScheduledPrinicipal"];

                    for (i = 2; i <= FM_term; i++)
                    {
                        dr2 = _FM_MontlyAmortizationTable.NewRow();
                        dr2["Month"] = i;
                        dr2["Rate"] = _FM_IR;
                        dr2["PreviosEndingBalance"] = balance;
                        dr2["BeginningBalance"] = balance;
                        dr2["ScheduledPayment"] = Fm_PMT;

                        _FM_MontlyAmortizationTable.Rows.Add(dr2);

                        interest += (double)dr2["Interest"];
                        principal += (double)dr2["ScheduledPrinicipal"];

                        // Row index i - 1 is the month-i row just added; its computed ending
                        // balance becomes the next month's beginning balance.
                        balance = (double)_FM_MontlyAmortizationTable.Rows[i - 1]["EndingBalance"];

                        // Every twelfth month closes a year: its sums and that month's ending
                        // balance form a yearly row, then the sums reset. A 360-month term yields
                        // 30 yearly rows this way.
                        if (i % 12 == 0)
                        {
                            DataRow dr1 = _FM_YearlyAmortizationTable.NewRow();
                            dr1["YearNo"] = year;
                            dr1["Year"] = "Year " + year;
                            dr1["Interest"] = interest;
                            dr1["MortgageBalance"] = dr2["EndingBalance"];
                            dr1["ScheduledPrinicipal"] = principal;
                            _FM_YearlyAmortizationTable.Rows.Add(dr1);

                            year = year + 1;
                            interest = 0;
                            principal = 0;
                        }
                    }

                    // A term that is not a whole number of years leaves months unreported by the
                    // loop, e.g. 30 months gives years 1 and 2 inside it and this row for the last
                    // 6 months.
                    if (FM_term % 12 != 0)
                    {
                        DataRow dr1 = _FM_YearlyAmortizationTable.NewRow();
                        dr1["YearNo"] = year;
                        dr1["Year"] = "Year " + year;
                        dr1["Interest"] = interest;
                        dr1["ScheduledPrinicipal"] = principal;
                        dr1["MortgageBalance"] = 0;
                        _FM_YearlyAmortizationTable.Rows.Add(dr1);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure stops the build with whatever rows were already added, since the new
                // tables were assigned to the fields before filling.
                return;
            }
        }

        #region "Properties"

        #region "   Commercial_Mortage_Financing"

        /// <summary>
        /// Changing the hold period does not clear the schedules, because the disposing balance
        /// only selects a month from them at read time.
        /// </summary>
        public Double? HoldPeriod
        {
            get
            {
                return _HoldPeriod;
            }
            set
            {
                if (_HoldPeriod != value)
                {
                    _HoldPeriod = value;
                }
            }
        }

        public double? FM_purchasePrice
        {
            get
            {
                return _FM_purchasePrice;
            }
            set
            {
                if (_FM_purchasePrice != value)
                {
                    _FM_purchasePrice = value;
                    // Price changes the loan amount, so both schedules are dropped and rebuilt on
                    // the next read.
                    _FM_MontlyAmortizationTable = _FM_YearlyAmortizationTable = null;
                }
            }
        }

        /// <summary>
        /// Loan fees, acquisition costs, the capitalized flag, amortization and FV are stored only;
        /// the calculations here never read them, so their setters leave the schedules in place.
        /// </summary>
        public double? FM_loanFees
        {
            get
            {
                return _FM_loanFees;
            }
            set
            {
                if (_FM_loanFees != value)
                {
                    _FM_loanFees = value;
                }
            }
        }

        public double? FM_acquisitionCosts
        {
            get
            {
                return _FM_acquisitionCosts;
            }
            set
            {
                if (_FM_acquisitionCosts != value)
                {
                    _FM_acquisitionCosts = value;
                }
            }
        }

        public bool? FM_acquisitionCostsCapitalized
        {
            get
            {
                return _FM_acquisitionCostsCapitalized;
            }
            set
            {
                if (_FM_acquisitionCostsCapitalized != value)
                {
                    _FM_acquisitionCostsCapitalized = value;
                }
            }
        }

        public double? FM_IR
        {
            get
            {
                return _FM_IR;
            }
            set
            {
                if (_FM_IR != value)
                {
                    _FM_IR = value;
                    _FM_MontlyAmortizationTable = _FM_YearlyAmortizationTable = null;
                }
            }
        }

        /// <summary>
        /// The term is the number of monthly rows in the schedule and the period count for the
        /// payment, not a count of years.
        /// </summary>
        public double? FM_term
        {
            get
            {
                return _FM_term;
            }
            set
            {
                if (_FM_term != value)
                {
                    _FM_term = value;
                    _FM_MontlyAmortizationTable = _FM_YearlyAmortizationTable = null;
                }
            }
        }

        public double? FM_amortization
        {
            get
            {
                return _FM_amortization;
            }
            set
            {
                if (_FM_amortization != value)
                {
                    _FM_amortization = value;
                }
            }
        }

        public int? FM_FV
        {
            get
            {
                return _FM_FV;
            }
            set
            {
                if (_FM_FV != value)
                {
                    _FM_FV = value;
                }
            }
        }

        /// <summary>
        /// Expected as a fraction such as 0.8, since the loan amount multiplies it directly by the
        /// price.
        /// </summary>
        public double? FM_financingLTV
        {
            get
            {
                return _FM_financingLTV;
            }
            set
            {
                if (_FM_financingLTV != value)
                {
                    _FM_financingLTV = value;
                    _FM_MontlyAmortizationTable = _FM_YearlyAmortizationTable = null;
                }
            }
        }

        #endregion

        #endregion
        #endregion
    }
}
