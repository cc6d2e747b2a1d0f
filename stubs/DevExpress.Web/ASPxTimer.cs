// Stand-in: replaces the DevExpress timer with ASP.NET's own Timer, which raises Tick by its
// Interval.
namespace DevExpress.Web.ASPxTimer
{
    public class ASPxTimer : System.Web.UI.Timer
    {
    }
}
