/*
 * Wraps a DateTime and offers static helpers for formatting, intervals and age. The MMddyyyy
 * formatters give an empty string for a null DTime. In the interval checks a null end means an
 * open end.
 */
using System;

// A date and time as read from the database; null stands for "no date".
public class DTime
{
  DateTime value_;
  public DTime(DateTime value)
  {
    value_ = value;
  }
  public DateTime Date { get { return value_; } }
  public DateTime Value { get { return value_; } }
  public static DTime Now { get { return new DTime(DateTime.Now); } }

  public static string ToMMddyyyy(DTime dt, string sep)
  {
    return dt == null ? "" : ToMMddyyyy(dt.Date, sep);
  }
  public static string ToMMddyyyy(DateTime dt, string sep)
  {
    // Month 3, day 5 and year 9 with "/" give 03/05/0009.
    return String.Format("{0:00}{3}{1:00}{3}{2:0000}", dt.Month, dt.Day, dt.Year, sep);
  }
  public static string ToMMddyyyyHHmmSS(DTime dt, string sep)
  {
    return dt == null ? "" : ToMMddyyyyHHmmSS(dt.Date, sep);
  }
  public static string ToMMddyyyyHHmmSS(DateTime dt, string sep)
  {
    return ToMMddyyyy(dt, sep) + String.Format(" {0:00}:{1:00}:{2:00}", dt.Hour, dt.Minute, dt.Second);
  }
  public static string Toyyyy_MM_ddHHmmSS(DTime dt, string sep)
  {
    DateTime d = dt.Date;
    return String.Format("{0:0000}{6}{1:00}{6}{2:00} {3:00}:{4:00}:{5:00}", d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second, sep);
  }
  public static string ToPM_AM_Time(TimeSpan t)
  {
    // Hour 0 shows as 12 AM, hour 12 as 12 PM and hour 13 as 1 PM, so 13:05 gives "1:05 PM".
    int h = t.Hours % 12 == 0 ? 12 : t.Hours % 12;
    return String.Format("{0}:{1:00} {2}", h, t.Minutes, t.Hours < 12 ? "AM" : "PM");
  }

  // to == null: the interval has no end
  public static bool IsBetween(DateTime dt, DTime from, DTime to)
  {
    // from and to are cut to midnight while dt keeps its time, so a dt at noon on the to day falls
    // outside. A null from is never in range.
    return from != null && from.Date.Date <= dt && (to == null || dt <= to.Date.Date);
  }
  public static bool HasIntersection(DateTime from1, DateTime to1, DTime from2, DTime to2)
  {
    // Two ranges overlap when the second starts no later than to1 and, unless it is open-ended,
    // ends no earlier than from1.
    return from2 != null && from2.Date.Date <= to1 && (to2 == null || from1 <= to2.Date.Date);
  }
  public static bool HasIntersection(DTime from1, DTime to1, DTime from2, DTime to2)
  {
    // A null to1 becomes DateTime.MaxValue, an open end. from1 must not be null.
    return HasIntersection(from1.Date, to1 == null ? DateTime.MaxValue : to1.Date, from2, to2);
  }

  // {years, months} from birth to now
  public static int[] AgeMonths(DateTime now, DTime birth)
  {
    if (birth == null) return new int[] { 0, 0 };
    // Counts calendar months and takes one off when the birth day has not yet come this month. A
    // birth on day 20, with now six years and two months later on day 10, gives 74 - 1 = 73
    // months, so {6, 1}.
    int months = (now.Year - birth.Date.Year) * 12 + now.Month - birth.Date.Month;
    if (now.Day < birth.Date.Day) months--;
    return new int[] { months / 12, months % 12 };
  }
  public static string IntervalText(DTime from, DTime to)
  {
    return ToMMddyyyy(from, "/") + " - " + ToMMddyyyy(to, "/");
  }
  public static string IntervalText(DateTime from, DateTime to)
  {
    return IntervalText(new DTime(from), new DTime(to));
  }
}
