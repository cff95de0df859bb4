/*
 * Builds a client's billing history week by week, where each week runs Sunday to Saturday.
 * DateDict_t.Generate creates one WeeklyInvoice per week from the first pay-plan date up to a
 * given date, attaches that week's vacations and counted visits, and then splits every
 * WeeklyPayment among the weeks its service period covers. Each invoice derives what the client
 * and the co-payer owe from its plans and visit count, and what they paid from its allocations.
 * ClientPayInfo.OnDate runs Generate and sums those per-week figures into totals and overdue
 * lists, and WeeklyPayment is the row type of the pays table.
 */
using System;
using System.Collections.Generic;

using System.Data;
using SD = System.Data;
using CMN;
using static Sql;
using TELBELIA.DomainModel.ChildCare;
using TELBELIA.Persistence.ChildCare;
public class WeeklyInvoice
{
    /// <summary>
    /// Totals of one client's invoices up to a date; fill it through OnDate, which sets client
    /// before reloading.
    /// </summary>
    public class ClientPayInfo
    {
        /// <summary>
        /// Regenerates invoices through the week containing to and folds each one into the totals.
        /// Week* fields are set only when to equals an invoice key, i.e. a Sunday at midnight; any
        /// other date leaves them 0. A positive balance adds to the Available total, a negative one
        /// is added to the Own total and its invoice is listed by week; e.g. paid 20 against 30 due
        /// gives ClientOwn -10.
        /// </summary>
        public static ClientPayInfo OnDate(ClientOld client, DateTime to)
        {
            var info = new ClientPayInfo();
            info.client = client;
            info.Reload(new DTime(to));
            var dates = new List<DateTime>(info.Invoices.Keys);
            dates.Sort();
            dates.Reverse();
            foreach (var date in dates)
            {
                var invoice = info.Invoices[date];
                var ca = invoice.BalanceClient;
                var ba = invoice.BalancePayer;

                // Year-to-date client payments count only weeks whose Sunday falls in the same
                // calendar year as to.
                if (to.Year == invoice.Date.Year)
                {
                    info.ClientYearPaid += invoice.PaidClient;
                }
                info.ClientPaid += invoice.PaidClient;
                info.PayerPaid += invoice.PaidPayer;
                if (date == to)
                {
                    info.WeekClientDue = invoice.DueClient;
                    info.WeekClientPaid = invoice.PaidClient;
                    info.WeekPayerDue = invoice.DuePayer;
                    info.WeekPayerPaid = invoice.PaidPayer;
                }
                if (ca > 0)
                {
                    info.ClientAvailable += ca;
                }
                else
                    if (ca < 0)
                    {
                        info.Own[date] = invoice;
                        info.ClientOwn += ca;
                    }
                if (ba > 0)
                {
                    info.PayerAvailable += ba;
                }
                else
                    if (ba < 0)
                    {
                        info.CoPayerOwn[date] = invoice;
                        info.PayerOwn += ba;
                    }
            }
            return info;
        }
        /// <summary>
        /// Weeks, keyed by their Sunday, where the client (Own) or the co-payer (CoPayerOwn) paid
        /// less than was due.
        /// </summary>
        public DateDict_t Own = new DateDict_t();
        public DateDict_t CoPayerOwn = new DateDict_t();

        public float ClientAvailable = 0;
        /// <summary>
        /// Sum of negative balances as filled by OnDate, so it is zero or below.
        /// </summary>
        public float ClientOwn = 0;

        public float PayerAvailable = 0;
        public float PayerOwn = 0;

        public float ClientPaid = 0;
        public float ClientYearPaid = 0;

        public float PayerPaid = 0;

        public float WeekPayerDue = 0;
        public float WeekPayerPaid = 0;

        public float WeekClientDue = 0;
        public float WeekClientPaid = 0;

        DateDict_t invoices_ = new DateDict_t();
        public DateDict_t Invoices { get { return invoices_; } }
        public ClientOld client = null;
        public string FullName
        {
            get
            {
                return client.FullName;
            }
        }
        public ClientPayInfo() { }
        public void Reload()
        {
            Reload(null);
        }
        /// <summary>
        /// Needs client to be set, since Generate reads its Id. With no date, the invoices run
        /// through the week containing the date one month from now.
        /// </summary>
        public void Reload(DTime dt)
        {
            invoices_ = WeeklyInvoice.DateDict_t.Generate( dt == null ? DateTime.Now.AddMonths(1) : dt.Date, client);
        }
    }

    DateTime date_;
    ClientOld client_ = null;
    CMN.DBItem<VacationOld>.List_t vacations_ = new CMN.DBItem<VacationOld>.List_t();
    List<ClientVisit> visits_ = new List<ClientVisit>();
    PayPlanOld weekPlan_ = null;
    PayPlanOld regPlan_ = null;

    WeeklyPayment.AmountDict_t clientPayments_ = new WeeklyPayment.AmountDict_t();
    WeeklyPayment.AmountDict_t payerPayments_ = new WeeklyPayment.AmountDict_t();

    public class DateDict_t : Dictionary<DateTime, WeeklyInvoice>
    {
        /// <summary>
        /// Moves any date back to its Sunday before the lookup, e.g. a Wednesday loses 3 days, so
        /// any day of a week finds that week's invoice; returns null if the week was not generated.
        /// </summary>
        public WeeklyInvoice Get(DateTime dt)
        {
            dt = dt.AddDays(-(int)dt.DayOfWeek);
            return ContainsKey(dt) ? this[dt] : null;
        }
        /// <summary>
        /// Payments grouped by their payment date as stored, without moving it to a Sunday.
        /// </summary>
        WeeklyPayment.DateDict_t paydict_ = new WeeklyPayment.DateDict_t();
        public WeeklyPayment.DateDict_t Payments { get { return paydict_; } }

        /// <summary>
        /// Returns an empty dictionary when the client has no pay plan or when loading visits,
        /// vacations or payments fails. The steps run in a fixed order, weeks first, then vacations
        /// and visits, then payments, because the split of each payment reads DueClient and
        /// DuePayer, which depend on the visit count already attached.
        /// </summary>
        public static DateDict_t Generate(DateTime to, ClientOld client)
        {
            var conn = CMN.Adapt.Open;
            DateDict_t ret = new DateDict_t();
            PayPlanOld.DateDict_t dict = PayPlanOld.Load(client.Id);
            DTime first = dict.FirstDate;
            if (first != null)
            {
                DateTime from = first.Date;
                // Extends to to the Saturday of its week, e.g. a Wednesday gains 6 - 3 = 3 days,
                // so the last week is included in full.
                to = to.AddDays(6 - (int)to.DayOfWeek);

                var visits = new List<ClientVisit>();
                var vacations = new CMN.DBItem<VacationOld>.List_t();
                bool suc = true;
                try {
                    visits = ClientVisitFacade.Instance.LoadById(conn, client.Id, to);
                    CMN.DBItem<VacationOld>.LoadList(CMN.DB.Select("select * from vacations where client = " + client.Id + " and date <=" + SqlMacros.SqlValue(to), CMN.Adapt.Open), vacations);
                }
                catch
                {
                    suc = false;
                }
                var payments = new BaseObject<WeeklyPayment>.List_t();
                suc = suc ? WeeklyPayment.LoadList(CMN.Adapt.Open, client.Id, payments) : suc;
                if (suc)
                {
                    // Steps a week at a time from the first plan date; the constructor moves each
                    // k to its Sunday, so the keys are distinct Sundays and Add meets no
                    // duplicate.
                    for (DateTime k = from; k <= to; k = k.AddDays(7))
                    {
                        // Each week takes the weekly and registration plans that dict returns for
                        // that date.
                        WeeklyInvoice invoice = new WeeklyInvoice(client, k, dict.WeekPlan(k), dict.Registration(k));
                        ret.Add(invoice.Date, invoice);
                    }

                    DateTime af = new DateTime(2011, 8, 10);
                    DateTime at = new DateTime(2014, 8, 6);
                    DateTime fday;
                    DateTime lday;
                    foreach (VacationOld v in vacations)
                    {
                        lday = v.Date.Date;
                        fday = lday.AddDays(-(int)v.Date.Date.DayOfWeek);
                        // Vacations or visits outside the generated weeks are dropped.
                        if (ret.ContainsKey(fday))
                            ret[fday].vacations_.Add(v);
                    }
                    foreach (ClientVisit v in visits)
                    {
                        // A visit is left uncounted when it falls outside the af to at window, the
                        // client is in group 4 on that date and it is not after-school; inside the
                        // window every visit counts.
                        if ((v.Date < af || v.Date >= at) && client.InGroup(4, v.Date) && !v.Afterschool)
                        {
                            continue;
                        }
                        lday = v.Date;
                        fday = lday.AddDays(-(int)v.Date.DayOfWeek);
                        if (ret.ContainsKey(fday))
                        {
                            ret[fday].visits_.Add(v);
                        }
                    }
                    foreach (WeeklyPayment p in payments)
                    {
                        DateTime newfday = p.Date;
                        if (!ret.Payments.ContainsKey(newfday))
                            ret.Payments[newfday] = new BaseObject<WeeklyPayment>.List_t();
                        ret.Payments[newfday].Add(p);

                        float leftamount = 0;
                        float leftpayeramount = 0;
                        List<WeeklyInvoice> invs = new List<WeeklyInvoice>();
                        // Collects each generated week from the Sunday of DateFrom through DateTo,
                        // once each; if none exists, the payment is recorded in Payments but
                        // attached to no invoice.
                        for (DateTime date = p.DateFrom.Date.AddDays(-(int)p.DateFrom.Date.DayOfWeek); date <= p.DateTo.Date; date = date.AddDays(7))
                        {
                            WeeklyInvoice invoice = ret.Get(date);
                            if (invoice != null && !invs.Contains(invoice))
                            {
                                invs.Add(invoice);
                            }
                        }

                        // Every week but the last gets the smaller of the unallocated amount and
                        // that week's due, and the last week gets whatever remains, even above its
                        // due. E.g. 100 over three weeks due 30 each gives 30, 30 and 40; 50 gives
                        // 30, 20 and 0.
                        for (int i = 0; i < invs.Count; i++)
                        {
                            if (i == invs.Count - 1)
                            {
                                // PayerId 0 marks the client's own payment; any other value is
                                // credited to the co-payer side.
                                if (p.PayerId == 0)
                                {
                                    invs[i].clientPayments_.Add(p, p.Amount - leftamount);
                                }
                                else
                                {
                                    invs[i].payerPayments_.Add(p, p.Amount - leftpayeramount);
                                }
                                continue;
                            }
                            if (p.PayerId == 0)
                            {
                                float payedamount = p.Amount - leftamount;
                                if (invs[i].DueClient < payedamount)
                                    payedamount = invs[i].DueClient;
                                leftamount += payedamount;
                                invs[i].clientPayments_.Add(p, payedamount);

                            }
                            else
                                if (p.PayerId != 0)
                                {
                                    float payedamount = p.Amount - leftpayeramount;
                                    if (invs[i].DuePayer < payedamount)
                                        payedamount = invs[i].DuePayer;
                                    leftpayeramount += payedamount;
                                    invs[i].payerPayments_.Add(p, payedamount);

                                }
                        }
                    }
                }
            }
            return ret;
        }
    }

    public WeeklyInvoice(ClientOld client, DateTime date, PayPlanOld week, PayPlanOld reg)
    {
        // Normalises to the week's Sunday, which becomes the dictionary key and the Date of the
        // invoice.
        date_ = date.AddDays(-(int)date.DayOfWeek);
        client_ = client;
        weekPlan_ = week;
        regPlan_ = reg;
    }
    public float PaidClient
    {
        get
        {
            float ret = 0;
            foreach (float v in clientPayments_.Values)
            {
                ret += v;
            }
            // Sum of this week's allocations, rounded to two decimals.
            return (float)Math.Round(ret, 2);
        }
    }
    public float PaidPayer
    {
        get
        {
            float ret = 0;
            foreach (float v in payerPayments_.Values)
            {
                ret += v;
            }
            return (float)Math.Round(ret, 2);
        }
    }
    public float BalanceClient
    {
        get
        {
            // Positive means overpaid, negative means the client still owes; e.g. paid 40 against
            // 30 due gives 10.
            return PaidClient - DueClient;
        }
    }
    public float BalancePayer
    {
        get
        {
            return PaidPayer - DuePayer;
        }
    }
    public float DueClient
    {
        get
        {
            // Registration amount plus the week plan's charge for the number of counted visits; a
            // missing plan contributes 0.
            float ret = 0;
            if (regPlan_ != null)
            {
                ret += regPlan_.Amount;
            }
            if (weekPlan_ != null)
            {
                ret += weekPlan_.CalcAmount(visits_.Count);
            }
            return ret;
        }
    }

    public float DuePayer
    {
        get
        {
            // Co-payer counterpart of DueClient, built from the plans' co-amounts.
            float ret = 0;
            if (regPlan_ != null)
            {
                ret += regPlan_.CoAmount;
            }
            if (weekPlan_ != null)
            {
                ret += weekPlan_.CalcCoAmount(visits_.Count);
            }
            return ret;
        }
    }
    public ClientOld Client
    {
        get
        {
            return client_;
        }
    }
    public DateTime Date
    {
        get
        {
            return date_;
        }
    }
    public DateTime DateTo
    {
        get
        {
            // Saturday of the invoice week.
            return date_.AddDays(6);
        }
    }
    public float Amount
    {
        get
        {
            // Base amount of the week plan only; unlike DueClient it ignores visits and
            // registration.
            return weekPlan_ != null ? weekPlan_.Amount : 0;
        }
    }
    public float CoAmount
    {
        get
        {
            return weekPlan_ != null ? weekPlan_.CoAmount : 0;
        }
    }
    public float Registration
    {
        get
        {
            return regPlan_ != null ? regPlan_.Amount : 0;
        }
    }
    public List<ClientVisit> Visits
    {
        get
        {
            return visits_;
        }
    }
    public CMN.DBItem<VacationOld>.List_t Vacations
    {
        get
        {
            return vacations_;
        }
    }
    public uint PayerId
    {
        get
        {
            return weekPlan_ != null ? weekPlan_.PayerId : 0;
        }
    }
    public PayPlanOld WeekPlan
    {
        get
        {
            return weekPlan_;
        }
    }
    public PayPlanOld RegistrationPlan
    {
        get
        {
            return regPlan_;
        }
    }
    public WeeklyPayment.AmountDict_t ClientPayments
    {
        get
        {
            return clientPayments_;
        }
    }
    public WeeklyPayment.AmountDict_t PayerPayments
    {
        get
        {
            return payerPayments_;
        }
    }
}

/// <summary>
/// A payment row in the pays table, carrying a payment date, a service period (datefrom to dateto),
/// an amount and, for a co-payer payment, a nonzero payer id.
/// </summary>
public class WeeklyPayment : IdObject<WeeklyPayment>
{
    public DateTime Date
    {
        get
        {
            return getDate("date").Date;
        }
        set
        {
            set("date", new DTime(value));
        }
    }
    public uint ClientId
    {
        get
        {
            return getUInt("client");
        }
    }
    public string PayDateText
    {
        get
        {
            return DTime.ToMMddyyyy(Date, "/");
        }
    }
    public string ClientName
    {
        get
        {
            // Uses the attached client when set, otherwise the name columns from the join in the
            // date-based LoadList overloads, formatted as last name, comma, first name.
            return client != null ? client.FullName : String.Format("{1}, {0}", getString("firstname"), getString("lastname")).Trim();
        }
    }
    public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
    {
        return true;
    }

    static public bool LoadList(IDbConnection conn, DateTime from, DateTime to, List_t result)
    {
        // Between is inclusive, so payments made on either end date are included.
        string q = "select p.*,c.firstname,c.lastname from pays p inner join clients c on c.id = p.client where p.date between {0} and {1}";
        q = String.Format(q, SqlMacros.SqlValue(from), SqlMacros.SqlValue(to));
        return LoadList(SqlMacros.QueryCommand(q, conn, null), result, null);
    }

    static public bool LoadList(IDbConnection conn, DateTime date, List_t result)
    {
        string q = "select p.*,c.firstname,c.lastname from pays p inner join clients c on c.id = p.client where p.date = {0}";
        q = String.Format(q, SqlMacros.SqlValue(date));
        return LoadList(SqlMacros.QueryCommand(q, conn, null), result, null);
    }

    static public bool LoadList(IDbConnection conn, DateTime serviceDateFrom, DateTime serviceDateTo, uint client, List_t result)
    {
        // Matches payments whose service period starts in the range, ends in it, or covers it
        // completely, which together catch every overlap.
        string q = "select * from pays where ((datefrom >= {0}  and datefrom <= {1}) or (dateto >={0} and dateto <= {1}) or (datefrom <= {0} and dateto >= {1})) and client = {2}";
        q = String.Format(q, SqlMacros.SqlValue(serviceDateFrom), SqlMacros.SqlValue(serviceDateTo), client);
        return LoadList(SqlMacros.QueryCommand(q, conn, null), result, null);
    }


    /// <summary>
    /// All of a client's payments, in no set order; Generate uses this overload.
    /// </summary>
    static public bool LoadList(IDbConnection conn, uint client, List_t result)
    {
        string q = "select * from pays where client = {0}";
        q = String.Format(q, client);
        return LoadList(SqlMacros.QueryCommand(q, conn, null), result, null);
    }

    public bool Remove(IDbConnection conn, IDbTransaction tran, ref string err)
    {
        bool ret = false;
        // An unsaved payment has no row, so nothing is deleted and false is returned.
        if (id_ != 0)
        {
            string script = "delete from pays where id = " + id_;
            ret = Sql.ExecuteOnRow(SqlMacros.QueryCommand(script, conn, tran), ref err);
        }
        return ret;
    }
    public bool Save(IDbConnection conn, IDbTransaction tran, ref string err)
    {
        bool ret = false;
        // Id 0 inserts a row and keeps the generated id, so a second Save updates that row instead
        // of inserting again.
        if (id_ == 0)
        {
            string script = SqlMacros.InsertQuery(
                "pays",
                DbValues,
                "id");
            Int64 ins_id = 0;
            ret = Sql.InsertRow(SqlMacros.QueryCommand(script, conn, tran), ref ins_id, ref err);
            if (ret)
            {
                id_ = (uint)ins_id;
            }
        }
        else
        {
            string script = SqlMacros.UpdateQuery(
                "pays",
                DbValues,
                id_,
                "id");

            ret = Sql.ExecuteOnRow(SqlMacros.QueryCommand(script, conn, tran), ref err);

        }
        return ret;
    }

    public override bool Read(IDataReader r)
    {
        return ReadAllMembers(r);
    }
    public DTime DateFrom
    {
        get
        {
            return getDate("datefrom");
        }
    }
    public DTime DateTo
    {
        get
        {
            return getDate("dateto");
        }
    }
    public float Amount
    {
        get
        {
            return getFloat("amount");
        }
    }
    public string Cheque
    {
        get
        {
            return getString("cheque");
        }
    }
    public bool Card
    {
        get
        {
            return getBool("card");
        }
    }
    public bool CAPS
    {
        get
        {
            return getBool("caps");
        }
    }
    public bool Credit
    {
        get
        {
            return getBool("credit");
        }
    }
    public string Direct
    {
        get
        {
            return getString("direct");
        }
    }
    public uint PayerId
    {
        get
        {
            // Defaults to 0, which Generate treats as the client's own payment.
            return getUInt("payer",0);
        }
    }
    public ClientOld client = null;
    public bool Registration = false;
    public bool Services = false;
    /// <summary>
    /// Payments grouped by payment date, as filled in Generate.
    /// </summary>
    public class DateDict_t : System.Collections.Generic.Dictionary<System.DateTime, BaseObject<WeeklyPayment>.List_t>
    {

    }


    /// <summary>
    /// Portion of each payment credited to one invoice, set by the split in Generate.
    /// </summary>
    public class AmountDict_t : System.Collections.Generic.Dictionary<WeeklyPayment, float>
    {

    }
}
