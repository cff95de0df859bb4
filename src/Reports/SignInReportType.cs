/*
 * Defines the three kinds of sign-in report as an enum, so callers pick one of PreK, Caps or
 * OtherThenPreK.
 */
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;


using TELBELIA;
using TELBELIA.ChildCare;
using TELBELIA.Persistence.ChildCare;
using TELBELIA.DomainModel.Common;
using TELBELIA.DomainModel.ChildCare;
using TELBELIA.Persistence.Common;

namespace Reports
{
    public enum SignInReportType { PreK, Caps, OtherThenPreK }
}
