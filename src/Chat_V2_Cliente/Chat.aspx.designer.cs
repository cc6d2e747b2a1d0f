namespace Chat_V2_Cliente {
    
    
    public partial class Chat {
        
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
        /// Control Img1.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlImage Img1;
        
        /// <summary>
        /// Control Img2.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlImage Img2;
        
        /// <summary>
        /// Control UpdatePanel1.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        
        /// <summary>
        /// Control Panel2.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel Panel2;
        
        /// <summary>
        /// Control updateChat.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.UpdatePanel updateChat;
        
        /// <summary>
        /// Control Iframe2.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Iframe2;
        
        /// <summary>
        /// Control updateEnviar.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.UpdatePanel updateEnviar;
        
        /// <summary>
        /// Control txtMensaje.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::DevExpress.Web.ASPxEditors.ASPxMemo txtMensaje;
        
        /// <summary>
        /// Control btnEnviar.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnEnviar;
        
        /// <summary>
        /// Control UpdatePanel2.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        
        /// <summary>
        /// Control Panel1.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel Panel1;
        
        /// <summary>
        /// Control txtNombre.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::DevExpress.Web.ASPxEditors.ASPxTextBox txtNombre;
        
        /// <summary>
        /// Control btnRegistrar.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnRegistrar;
        
        /// <summary>
        /// Control ASPxCallback1.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::DevExpress.Web.ASPxCallback.ASPxCallback ASPxCallback1;
    }
}
