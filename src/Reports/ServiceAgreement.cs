/*
 * Prints a service agreement form for each client selected in the filter, one client per page, in
 * English or in Russian as chosen at construction. PreloadData takes the selected clients and the
 * day from the filter before printing. The print system then calls PrintPage once per page, and it
 * either lays out the English form or hands off to OnRussian. Both paths build a Table with nested
 * row tables and a signature grid, print it, and use the shared currentClient index with
 * e.HasMorePages to move to the next client. The index resets whenever the page counter is back at
 * 1, so each print run starts from the first client.
 */
using DataModel;
using RepTable;
using System;
using System.Drawing.Printing;
using System.Drawing;
using System.Data;
using System.Linq;

namespace Reports
{
    /// <summary>
    /// The language chosen by the constructor applies to every page of a run.
    /// </summary>
    public class ServiceAgreement : PrintReport
    {
        //========================================================
        private DateTime dt_;
        /// <summary>
        /// Starts as an empty list, so paging sees Count 0 until PreloadData replaces it with the
        /// filter's selection.
        /// </summary>
        private Sql.BaseObject<ClientOld>.List_t clients_ = new Sql.BaseObject<ClientOld>.List_t();

        private bool russian_ = false;
        /// <summary>
        /// Style strings are semicolon-separated key:value pairs given to table cells; a suffix
        /// such as ";align:center" is appended where a cell needs alignment.
        /// </summary>
        private string styleData = "fontSize:12";
        private string styleBold = "fontSize:10;fontStyle:bold";
        private string styleT12 = "fontFamily:Times New Roman;fontSize:12;fontStyle:bold";
        private string styleT10 = "fontFamily:Times New Roman;fontSize:10;fontStyle:bold";
        private string styleT18 = "fontFamily:Times New Roman;fontSize:18;fontStyle:bold";
        private string styleT48 = "fontFamily:Times New Roman;fontSize:48;fontStyle:bold";

        private string styleA12 = "fontFamily:Arial;fontSize:12;fontStyle:bold";
        private Pen pen = new Pen(Brushes.Black, 0.01f);

        /// <summary>
        /// Index into clients_ of the client on the current page; it keeps its value between
        /// PrintPage calls, which is how paging moves forward.
        /// </summary>
        private int currentClient = 0;
        //========================================================
        public ServiceAgreement() : this(false) { }

        /// <summary>
        /// The report title gains " (Russian)" for the Russian form; the parameterless constructor
        /// gives the English form.
        /// </summary>
        public ServiceAgreement(bool russian) : base("Service Agreement" + (russian ? " (Russian)" : "") )
        {
            russian_ = russian;
        }

        public override bool PreloadData(System.Data.IDbConnection conn)
        {
            clients_ = Filter.SelectedClients;
            // Date drops the time of day, keeping midnight of the chosen day.
            dt_ = Filter.Day.Date;
            return true;
        }

        //===================================================================================================
        void OnRussian(System.Drawing.Printing.PrintPageEventArgs e)
        {
            float y = page.Top;

            // Draws the header and moves y down past it, so the table can start below it.
            PrintPlainHeader(e, ref y);

            Table table = new Table();
            // The table starts 0.1 below the header and spans the full page width.
            table.Location = new System.Drawing.PointF(page.Left, y + 0.1f);
            table.Width = page.Width;
            table.margin = 0;

            RectangleF bounds = new RectangleF();
            // Page 1 marks a new print run, so start again at the first client; without this a
            // second preview or print would carry on from where the last run stopped.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }

            // With no clients, only the header is drawn and no further page is requested.
            if (currentClient < clients_.Count)
            {
                ClientOld client = clients_[currentClient];

                // Blank rows push the title down the page.
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, " ", "");

                // AddObjectRow takes alternating text and style entries, one cell per pair, and
                // returns the row's own table so its cells and columns can be adjusted.
                table.AddObjectRow(0, table.Rows.Count, new object[]{ "ДОГОВОР НА ОБСЛУЖИВАНИЕ", styleT12 + ";align:center" }, e.Graphics);

                table.Add(0, table.Rows.Count, " ", styleData);

                Table table1 = table.AddObjectRow(0, table.Rows.Count, new object[] { "ИМЯ КЛИЕНТА:", styleT12, client.FullName, styleA12 }, e.Graphics);
                // A bottom border on the name cell draws the line the name sits on.
                table1.GetCell(1, 0).bottomBorderWidth = 0.01f;
                // Shrinks the label column to its text so the name follows right after the label.
                table1.Columns[0].AdjustWidthByCell(0, e.Graphics);
                table.Add(0, table.Rows.Count, " ", styleData);
                table.Add(0, table.Rows.Count, "Вы являетесь клиентом агентства, которое осуществляет " +
                            "Adult Day Health Services на базе \"" + Company.Name + "\"", styleData);

                table.Add(0, table.Rows.Count, " ", styleData);
                table1 = table.AddObjectRow(0, table.Rows.Count, new object[] { "Оплата услуг производится из фондов    ", styleData, "Medicaid", styleBold }, e.Graphics);
                table1.Columns[0].AdjustWidthByCell(0, e.Graphics);

                table.Add(0, table.Rows.Count, " ", styleData);
                // Both strings are still empty when placed in the rows below, so the count cell
                // and the days cell print as blank underlined space.
                string days = "";
                string stod = "";
                string[] wd = new string[] { "Воскресенье", "Понедельник", "Вторник", "Среда", "Четверг", "Пятница", "Суббота" };

                // Pairs give cells 0 to 3: label, count, suffix and a trailing filler; cells 1 and
                // 3 are underlined.
                table1 = table.AddObjectRow(0, table.Rows.Count, new object[] { "Вы будете обслуживаться ", "", days, styleBold + ";align:right", " раз(а) в неделю", "", " ", "" }, e.Graphics);
                table1.GetCell(1, 0).bottomBorderWidth = 0.01f;
                table1.GetCell(3, 0).bottomBorderWidth = 0.01f;
                table1.Columns[0].AdjustWidthByCell(0, e.Graphics);
                // The count cell gets a fixed width of 0.5, while the label and suffix columns
                // shrink to their text.
                table1.Columns[1].Width = 0.5f;
                table1.Columns[2].AdjustWidthByCell(0, e.Graphics);

                table.Add(0, table.Rows.Count, " ", styleData);
                // A single underlined cell holding stod fills the row.
                table1 = table.AddObjectRow(0, table.Rows.Count, new object[] { stod, styleBold}, e.Graphics);
                table1.GetCell(0, 0).bottomBorderWidth = 0.01f;

                table.Add(0, table.Rows.Count, " ", styleData);
                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, "в соответствии с назначением, полученным из CCSP или SOURSE " +
                            "и по заранее составленному и согласованному с Вами расписанием. " +
                            "Любое самовольное изменение расписания обслуживания запрещено, т.к. может привести к обману Medicaid.", styleData);

                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, "" +
                            "Одним из важнейших условий является строгое соблюдение клиентом правил поведения в Центре и в других " +
                            "культурных учреждениях, участвующих в обслуживании, в соответствии с «Правами и Обязанностями» клиентов Центра.", styleData);

                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, "" +
                            "Нарушение этого соглашения может стать причиной немедленного прекращения сервисов, а клиент понесет " +
                            "финансовую ответственность за убытки, причиненные агентству и Medicaid.", styleData);

                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, "" +
                            "Клиент может отказаться от обслуживания в любое время.", styleData);

                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, "В случае появления у Вас вопросов, пожеланий, предложений по обслуживанию или", styleData);

                // The company phone goes in a bold cell right after the label, whose column is
                // shrunk to fit.
                table1 = table.AddObjectRow(0, table.Rows.Count, new object[] { "жалоб звоните по телефону: ", styleData, Company.Phone, styleBold }, e.Graphics);
                table1.Columns[0].AdjustWidthByCell(0, e.Graphics);

                table.Add(0, table.Rows.Count, " ", "");

                //=================================================================================================
                table1 = table.AddTable(0, table.Rows.Count, 5, 4);
                table1.Width = table.Width;
                table1.Columns[1].Width = table.Width / 15;
                table1.Columns[3].Width = table.Width / 15;

                table1.Add(0, 0, client.FullName, styleBold);
                table1.GetCell(0, 0).bottomBorderWidth = 0.01f;
                table1.Add(0, 1, "Client’s name:", styleT10);

                table1.Add(2, 0, " ", styleData);
                table1.GetCell(2, 0).bottomBorderWidth = 0.01f;
                table1.Add(2, 1, "Client’s signature:", styleT10);

                table1.Add(4, 0, " ", styleData);
                table1.GetCell(4, 0).bottomBorderWidth = 0.01f;
                table1.Add(4, 1, "Authorized Representative’s signature:", styleBold);
                // Sizes column 4 from its row-1 caption, so the representative's line is as wide
                // as its label.
                table1.Columns[4].AdjustWidthByCell(1, e.Graphics);

                // rname is a single space, so the line under it prints with no text.
                string rname = " ";
                table1.Add(0, 2, rname, styleBold);
                table1.GetCell(0, 2).bottomBorderWidth = 0.01f;
                table1.Add(0, 3, " ", styleT10);

                table1.Add(2, 2, " ", styleData);
                table1.GetCell(2, 2).bottomBorderWidth = 0.01f;
                table1.Add(2, 3, " ", styleT10);

                table1.Add(4, 2, " ", styleData);
                table1.GetCell(4, 2).bottomBorderWidth = 0.01f;
                table1.Add(4, 3, "Date:", styleT10);

                //================================================================

                table.Print(e.Graphics, ref bounds);
            }

            // Moves on only if another client follows this one. With 3 clients, indexes 0 and 1
            // give 3 and 2, so pages continue; index 2 gives 1 and printing stops. Leaving
            // HasMorePages unset ends the job.
            if ((clients_.Count - currentClient) > 1)
            {
                currentClient++;
                e.HasMorePages = true;
            }
        }

        //===================================================================================================
        public override void PrintPage(PrintPageEventArgs e)
        {
            // The Russian form has its own layout; the return keeps the English one from also
            // printing on this page.
            if (russian_)
            {
                OnRussian(e);
                return;
            }

            float y = page.Top;

            PrintPlainHeader(e, ref y);

            Table table = new Table();
            table.Location = new System.Drawing.PointF(page.Left, y + 0.1f);
            table.Width = page.Width;
            table.margin = 0;

            RectangleF bounds = new RectangleF();
            // Same reset as in the Russian path; both paths share currentClient, so they page
            // alike.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }

            table.Add(0, " ", "");
            table.Add(0, " ", "");

            Table table1 = null;
            if (currentClient < clients_.Count)
            {
                ClientOld client = clients_[currentClient];

                table.Add(0, " ", "");
                table.Add(0, " ", "");
                table.Add(0, " ", "");
                table.Add(0, " ", "");

                table.AddObjectRow(0, table.Rows.Count, new object[]{ "SERVICE AGREEMENT", styleT12 + ";align:center" }, e.Graphics);

                table.Add(0, table.Rows.Count, " ", styleData);
                // Pairs give three cells: label, an underlined spacer and the underlined name, so
                // one line runs under both.
                table1 = table.AddObjectRow(0, table.Rows.Count, new object[] { "CLIENT'S NAME:", styleT12, " ", "", client.FullName, styleA12 }, e.Graphics);
                table1.GetCell(1, 0).bottomBorderWidth = 0.01f;
                table1.GetCell(2, 0).bottomBorderWidth = 0.01f;
                table1.Columns[0].AdjustWidthByCell(0, e.Graphics);
                // Makes label plus spacer exactly 2 wide, so the name starts at the same x as the
                // Medicaid value below. For example, a 1.4 wide label leaves 0.6 for the spacer.
                // This holds while the label is narrower than 2.
                table1.Columns[1].Width = 2f - table1.Columns[0].Width;

                table.Add(0, table.Rows.Count, " ", styleData);
                // Same layout as the name row with a blank value, so the two underlines line up.
                table1 = table.AddObjectRow(0, table.Rows.Count, new object[] { "MEDICAID #" , styleT12, " ", "", " ", styleA12 }, e.Graphics);
                table1.GetCell(1, 0).bottomBorderWidth = 0.01f;
                table1.GetCell(2, 0).bottomBorderWidth = 0.01f;
                table1.Columns[0].AdjustWidthByCell(0, e.Graphics);
                table1.Columns[1].Width = 2f - table1.Columns[0].Width;

                table.Add(0, table.Rows.Count, " ", styleData);
                table1 = table.AddObjectRow(0, table.Rows.Count, new object[] { "Description of Services to Client:", styleData, "Adult Day Health Services", styleData + ";align:center" }, e.Graphics);

                table.Add(0, table.Rows.Count, " ", styleData);
                string days = "";
                string stod = "";
                string[] wd = new string[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };

                // Five cells: label, spacer, count, suffix and filler. The count and suffix cells
                // are underlined, and they are shrunk to their text like the label.
                table1 = table.AddObjectRow(0, table.Rows.Count, new object[] { "Frequency and duration of services to be rendered:", "", " ", "", days, styleBold + ";align:right", " Days X Week", "", " ", "" }, e.Graphics);
                table1.GetCell(2, 0).bottomBorderWidth = 0.01f;
                table1.GetCell(3, 0).bottomBorderWidth = 0.01f;
                table1.Columns[0].AdjustWidthByCell(0, e.Graphics);
                table1.Columns[2].AdjustWidthByCell(0, e.Graphics);
                table1.Columns[3].AdjustWidthByCell(0, e.Graphics);

                table.Add(0, table.Rows.Count, " ", styleData);
                // stod goes in the second cell in the larger bold Times style, after a label
                // shrunk to fit.
                table1 = table.AddObjectRow(0, table.Rows.Count, new object[] { "Days for Services: ", "", stod, styleT12}, e.Graphics);
                table1.Columns[0].AdjustWidthByCell(0, e.Graphics);

                table.Add(0, table.Rows.Count, " ", styleData);
                // A blank right-aligned underlined cell follows the label, whose column is shrunk
                // to fit.
                table1 = table.AddObjectRow(0, table.Rows.Count, new object[] { "Time for Services: " , styleData, " ", styleBold + ";align:right"}, e.Graphics);
                table1.GetCell(1, 0).bottomBorderWidth = 0.01f;
                table1.Columns[0].AdjustWidthByCell(0, e.Graphics);

                table.Add(0, table.Rows.Count, " ", styleData);
                // Four cells: label, spacer, centered value and filler; only the value cell is
                // underlined, and it is sized to its text.
                table1 = table.AddObjectRow(0, table.Rows.Count, new object[] { "Billing Mechanism:", styleData, " ", "", 
                                    "Medicaid", 
                                    styleData + ";align:center", " ", ""}, e.Graphics);
                table1.GetCell(2, 0).bottomBorderWidth = 0.01f;
                table1.Columns[2].AdjustWidthByCell(0, e.Graphics);

                table.Add(0, table.Rows.Count, " ", styleData);
                // Same four-cell pattern as the billing row, with the charge period as the value.
                table1 = table.AddObjectRow(0, table.Rows.Count, new object[] { "Charges for ADH Services:", styleData, " ", "",
                                    "Monthly", 
                                    styleData + ";align:center", " ", "" }, e.Graphics);
                table1.GetCell(2, 0).bottomBorderWidth = 0.01f;
                table1.Columns[2].AdjustWidthByCell(0, e.Graphics);

                table.Add(0, table.Rows.Count, " ", styleData);
                table.Add(0, table.Rows.Count,
                            "ADH center will be closed for the major legal holidays: New Year’s Day, Memorial Day, July 4th, Labor Day, Thanksgiving Day, Christmas Day, Yom Kippur.", styleData);

                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count,
                            "Client will be discharged to community when services are no longer needed, per Client’s or Caregiver’s request or Client’s CM’s order. In case of D/C Client will receive written “Discharge Notice” from Maplewood Community Center, Inc. within 30 days after D/C date.", styleData);

                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, "I received instructions, educational materials, copies of consents and verbally demonstrated " +
                                                  "understanding of Client’s Rights and responsibilities:     Yes   (   )          No   (   )", styleData);

                table.Add(0, table.Rows.Count, " ", "");
                table.Add(0, table.Rows.Count, "I understand that I have the right to cancel any services at any time and will only be charged for services rendered.", styleData);

                //===== SIGNATURES =================================================
                table.Add(0, table.Rows.Count, " ", "");

                //=================================================================================================
                table1 = table.AddTable(0, table.Rows.Count, 5, 4);
                table1.Width = table.Width;
                table1.Columns[1].Width = table.Width / 15;
                table1.Columns[3].Width = table.Width / 15;

                table1.Add(0, 0, client.FullName, styleBold);
                table1.GetCell(0, 0).bottomBorderWidth = 0.01f;
                table1.Add(0, 1, "Client’s name:", styleT10);

                table1.Add(2, 0, " ", styleData);
                table1.GetCell(2, 0).bottomBorderWidth = 0.01f;
                table1.Add(2, 1, "Client’s signature:", styleT10);

                table1.Add(4, 0, " ", styleData);
                table1.GetCell(4, 0).bottomBorderWidth = 0.01f;
                table1.Add(4, 1, "Authorized Representative’s signature:", styleBold);
                table1.Columns[4].AdjustWidthByCell(1, e.Graphics);

                string rname = " ";
                table1.Add(0, 2, rname, styleBold);
                table1.GetCell(0, 2).bottomBorderWidth = 0.01f;
                table1.Add(0, 3, " ", styleT10);

                table1.Add(2, 2, " ", styleData);
                table1.GetCell(2, 2).bottomBorderWidth = 0.01f;
                table1.Add(2, 3, " ", styleT10);

                table1.Add(4, 2, " ", styleData);
                table1.GetCell(4, 2).bottomBorderWidth = 0.01f;
                table1.Add(4, 3, "Date:", styleT10);

                //================================================================

                table.Print(e.Graphics, ref bounds);
            }

            // Same paging rule as the Russian path, so a run prints one page per selected client,
            // or a single header-only page when none are selected.
            if ((clients_.Count - currentClient) > 1)
            {
                currentClient++;
                e.HasMorePages = true;
            }
        }
    }
}
