// Stand-in: replaces the DevExpress editors with ASP.NET's own TextBox, Label and Button; only
// what the pages and their markup use.
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxTextBox : TextBox
    {
    }

    /// <summary>
    /// Caja de texto de varias líneas.
    /// </summary>
    public class ASPxMemo : TextBox
    {
        public ASPxMemo()
        {
            TextMode = TextBoxMode.MultiLine;
        }
    }

    public class ASPxButton : Button
    {
    }

    public class ASPxLabel : Label
    {
    }
}
