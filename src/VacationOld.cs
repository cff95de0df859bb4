/*
 * Exposes a row's client and date columns; init names the settings table.
 */
using System;

public class VacationOld : CMN.DBItem<VacationOld>
{
  public Int32 ClientId { get { return getInt("client"); } }
  public DTime Date { get { return getDate("date"); } }
  static void init() { CMN.DBItem<VacationOld>.DBTable = "settings"; }
}
