namespace Chat_V2_Cliente {
    
    
    public partial class Conversacion {
        
        /// <summary>
        /// Control form1.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// Control scriptManager1.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.ScriptManager scriptManager1;
        
        /// <summary>
        /// Control UpdatePanelArticle.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.UpdatePanel UpdatePanelArticle;
        
        /// <summary>
        /// Control timerGvChat.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::DevExpress.Web.ASPxTimer.ASPxTimer timerGvChat;
        
        /// <summary>
        /// Control ASPxCallback1.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::DevExpress.Web.ASPxCallback.ASPxCallback ASPxCallback1;
        
        /// <summary>
        /// Control Timer1.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.Timer Timer1;
        
        /// <summary>
        /// Control Articulos.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Articulos;
        
        /// <summary>
        /// Control load.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::DevExpress.Web.ASPxEditors.ASPxLabel load;
    }
}
