// Stand-in: replaces the DevExpress callback control with ASP.NET's client callbacks
// (ICallbackEventHandler); only what the pages and their markup use.
using System;
using System.Web.UI;

namespace DevExpress.Web.ASPxClasses
{
    public class CallbackEventArgsBase : EventArgs
    {
    }
}

namespace DevExpress.Web.ASPxCallback
{
    public class CallbackEventArgs : DevExpress.Web.ASPxClasses.CallbackEventArgsBase
    {
    }

    public delegate void CallbackEventHandler(object source, CallbackEventArgs e);

    /// <summary>
    /// Da a la página el objeto de cliente window[ClientID] con PerformCallback(parametro), que
    /// envía los valores actuales del formulario y levanta Callback en el servidor.
    /// </summary>
    public class ASPxCallback : Control, ICallbackEventHandler
    {
        public event CallbackEventHandler Callback;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            string llamada = Page.ClientScript.GetCallbackEventReference(this, "parametro", "function(){}", "null", true);

            // WebForm_InitCallback vuelve a leer el formulario, para enviar lo que el usuario
            // acaba de escribir y no lo que tenía al cargar la página.
            string script = "window['" + ClientID + "'] = { PerformCallback: function (parametro) { " +
                "window.__theFormPostData = ''; window.__theFormPostCollection = []; window.WebForm_InitCallback(); " +
                llamada + "; } };";

            Page.ClientScript.RegisterStartupScript(typeof(ASPxCallback), ClientID, script, true);
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            if (Callback != null)
            {
                Callback(this, new CallbackEventArgs());
            }
        }

        public string GetCallbackResult()
        {
            return "";
        }
    }
}
