/*
 * Models a client's payment plan row in payment_plan: a rate, an optional co-payer share and a
 * payment type, dated from the start of the week it applies to. Load reads a client's plans into a
 * DateDict_t keyed by that snapped date. The dictionary then answers which plan governs a week, or
 * which registration fee falls in it. CalcAmount and CalcCoAmount turn rates into weekly charges.
 * Save, Create, Update and Remove write the row back, with id_ 0 meaning not yet stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using static Sql;
using CMN;
using TELBELIA.Persistence.ChildCare;

public class PayPlanOld : IdObject<PayPlanOld>
{
    /// <summary>
    /// The numeric values are what gets stored in the type column and cast back by PaymentType, so
    /// they must stay stable.
    /// </summary>
    public enum Type
    {
        PerWeek = 1,
        PerDay = 2,
        PerDayHalfCancel = 3,
        Registration = 4
    }

    /// <summary>
    /// Keys are plan dates already snapped by the Date property: Sunday for registration fees,
    /// Monday for every other type.
    /// </summary>
    public class DateDict_t : Dictionary<DateTime, PayPlanOld>
    {
        /// <summary>
        /// The earliest key, found by sorting all keys, or null when the dictionary is empty.
        /// </summary>
        public DTime FirstDate
        {
            get
            {
                List<DateTime> dates = Keys.ToList<DateTime>();
                dates.Sort();
                return (dates.Count > 0) ? new DTime(dates[0]) : null;
            }
        }
        /// <summary>
        /// Moves the date back to the Sunday of its week (DayOfWeek is 0 on Sunday) and looks only
        /// for a plan keyed exactly there.
        /// </summary>
        public PayPlanOld Registration(DateTime date)
        {
            date = date.AddDays(-(int)date.DayOfWeek);
            return (ContainsKey(date)) ? this[date] : null;
        }
        /// <summary>
        /// Snaps to the Monday of the week, then steps back seven days at a time until a key
        /// matches or the walk passes FirstDate, so a plan keeps applying until a newer one starts.
        /// A Wednesday gives 1-3 = -2, while a Sunday gives 1-0 = +1 and lands on the following
        /// Monday. Dates before the first plan return null.
        /// </summary>
        public PayPlanOld WeekPlan(DateTime date)
        {
            date = date.AddDays(1-(int)date.DayOfWeek);
            // Checked before the loop because FirstDate is null on an empty dictionary.
            if (Count == 0)
                return null;
            for (; date >= FirstDate.Date; date = date.AddDays(-7))
            {
                if (ContainsKey(date))
                    return this[date];
            }
            return null;
        }
    }
    /// <summary>
    /// Pairs a display name with its Type; instances live in the Types cache.
    /// </summary>
    public class PType
    {
        private Type type_;
        private string name_ = "";
        public PType(string name, Type type)
        {
            name_ = name;
            type_ = type;
        }
        public string Name { get { return name_; } }
        public Type Id { get { return type_; } }
    }

    private static Dictionary<Type, PType> types_ = null;

    /// <summary>
    /// Reads through Adapt.Open with no transaction, and a failed load yields an empty dictionary.
    /// Two rows whose dates share a key make Dictionary.Add throw.
    /// </summary>
    public static DateDict_t Load(uint client)
    {
        DateDict_t dict = new DateDict_t();
        PayPlanOld.List_t list = new PayPlanOld.List_t();
        if (LoadList(client, Adapt.Open, null, list))
        {
            foreach (var plan in list)
            {
                dict.Add(plan.Date, plan);
            }
        }
        return dict;
    }
    /// <summary>
    /// Same rules as CalcAmount, applied to the payer's share, which CoAmount already makes 0 when
    /// there is no payer.
    /// </summary>
    public float CalcCoAmount(int visitsCount)
    {
        float sum = CoAmount;
        switch (PaymentType)
        {
            case Type.PerDay:
                sum *= visitsCount;
                break;
            case Type.PerDayHalfCancel:
                sum = (sum * visitsCount) + (sum / 2) * (5 - visitsCount);
                break;
            case Type.PerWeek:
                //fix value
                break;
            case Type.Registration:
                sum = 0;
                break;
        }
        return sum;
    }
    /// <summary>
    /// PerDay multiplies the rate by visits. PerDayHalfCancel charges the full rate per visit plus
    /// half the rate for each visit short of five, so a rate of 10 with 3 visits gives 30 + 5 * 2 =
    /// 40. PerWeek keeps the rate, and Registration yields 0 here.
    /// </summary>
    public float CalcAmount(int visitsCount)
    {
        float sum = Amount;
        switch (PaymentType)
        {
            case Type.PerDay:
                sum *= visitsCount;
                break;
            case Type.PerDayHalfCancel:
                sum = (sum * visitsCount) + (sum / 2) * (5 - visitsCount);
                break;
            case Type.PerWeek:
                //fix value
                break;
            case Type.Registration:
                sum = 0;
                break;
        }
        return sum;
    }

    public PayPlanOld()
        : base()
    {
    }
    /// <summary>
    /// A payer of 0 is stored as null, and PayerId passes 0 as its fallback when reading it.
    /// </summary>
    public PayPlanOld(Type type, uint client, float amount, DateTime date, float coamount, uint payer)
    {
        set("type", (uint)type);
        set("client", client);
        set("amount", amount);
        // The type must be set before Date, because the Date setter reads PaymentType to choose
        // the Sunday or Monday snap.
        Date = date;
        set("coamount", coamount);

        if (payer == 0) set("payer", null);
        else
            set("payer", payer);
    }

    //public methods

    public static Dictionary<Type, PType> Types
    {
        // Builds the four display names on first access and reuses them afterwards.
        get
        {
            if (types_ == null)
            {
                types_ = new Dictionary<Type, PType>();
                types_.Add(Type.PerWeek, new PType("per Week", Type.PerWeek));
                types_.Add(Type.PerDay, new PType("per Day", Type.PerDay));
                types_.Add(Type.PerDayHalfCancel, new PType("per Day (Half per cancelled)", Type.PerDayHalfCancel));
                types_.Add(Type.Registration, new PType("Registration Fee", Type.Registration));
            }
            return types_;
        }
    }
    public float Amount
    {
        get
        {
            return (float)get("amount");
        }
    }
    public float CoAmount
    {
        get
        {
            // The co-payer share counts only when a payer is set; otherwise it is 0 whatever the
            // column holds.
            return (PayerId > 0) ? (float)get("coamount") : 0;
        }
    }
    public string FullText
    {
        get
        {
            // Produces "$<amount> <type name>", plus ", <payer name>: $<coamount>" when a payer is
            // set, looking the payer up through PayerFacade on each read.
            string text = string.Format("${0} {1}", Amount, TypeName);
            if (PayerId != 0)
                text += string.Format(", {1}: ${0}", CoAmount, PayerFacade.GetById(PayerId).Name);
            return text;
        }
    }
    public string ShortText
    {
        get
        {
            string text = string.Format("${0} ", Amount);
            if (PayerId != 0)
                text += string.Format(", {1}: ${0}", CoAmount, PayerFacade.GetById(PayerId).Name);
            return text;
        }
    }
    public uint PayerId
    {
        get
        {
            return getUInt("payer", 0);
        }
    }
    public string TypeName
    {
        get
        {
            uint id = getUInt("type");
            // Unknown type ids give an empty name instead of throwing.
            return Types.ContainsKey((Type)id) ? types_[(Type)id].Name : "";
        }
    }
    public Type PaymentType
    {
        get
        {
            return (Type)getUInt("type");
        }
    }
    public DateTime Date
    {
        get
        {
            DTime dt = get("date") as DTime;
            return dt.Date.Date;
        }
        set
        {
            // Registration dates snap back to Sunday, and all others to Monday (a Sunday moves
            // forward a day), matching the keys DateDict_t looks up.
            if (PaymentType == Type.Registration)
                set("date", new DTime(value.AddDays(-(int)value.DayOfWeek)));
            else
                set("date", new DTime(value.AddDays(1-(int)value.DayOfWeek)));
        }
    }
    public uint Client
    {
        get
        {
            return getUInt("client");
        }
    }
    public override bool Read(IDataReader r)
    {
        return ReadAllMembers(r);
    }

    public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
    {
        return true;
    }

    //-----
    // static methods

    public static bool LoadList(uint client, IDbConnection conn, IDbTransaction tran, List_t result)
    {
        string sql = string.Format("select * from payment_plan where client={0} order by date asc", client);

        return LoadList(sql.QueryCommand(conn, tran), result, null);
    }
    public static bool LoadList(IDbConnection conn, IDbTransaction tran, List_t result)
    {
        string sql = string.Format("select * from payment_plan order by client asc, date asc");
        
        return LoadList(sql.QueryCommand(conn, tran), result, null);
    }
    public bool Remove(IDbConnection conn, IDbTransaction tran, ref string err)
    {
        bool result = true;

        // An unsaved object has nothing to delete and reports success.
        if (id_ != 0)
            result = result && ("delete from payment_plan where id = " + id_.ToString()).QueryCommand(conn, tran).ExecuteOnRow(ref err);
        return result;
    }
    public bool Save(IDbConnection conn, IDbTransaction tran, ref string err)
    {
        // A positive id means the row exists and is updated; otherwise a new row is inserted.
        return (id_ > 0) ? Update(conn, tran, ref err) : Create(conn, tran, ref err);
    }
    public bool Update(IDbConnection conn, IDbTransaction tran, ref string err)
    {
        // Assigning Date to itself also re-snaps it to the week start for the current PaymentType.
        Date = Date; //need to trim time part

        string sql = "payment_plan".UpdateQuery(values_, id_, "idd");
        return sql.QueryCommand(conn, tran).ExecuteOnRow(ref err);
    }

    public bool Create(IDbConnection conn, IDbTransaction tran, ref string err)
    {
        bool result = false;
        // Only an unsaved object inserts. On success the new row id becomes id_, so a later Save
        // updates instead.
        if (id_ == 0)
        {
            Date = Date; //need to trim time part
            string sql = "payment_plan".InsertQuery(values_, "id");
            long id = 0;
            result = sql.QueryCommand(conn, tran).InsertRow(ref id, ref err);
            if (result)
            {
                id_ = (uint)id;
            }
        }
        return result;
    }
}
