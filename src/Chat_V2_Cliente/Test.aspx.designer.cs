namespace Chat_V2_Cliente {
    
    
    public partial class Test {
        
        /// <summary>
        /// Control form1.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// Control ASPxButton1.
        /// </summary>
        /// <remarks>
        /// Field auto-generado.
        /// Para modificarlo, mueva la declaración de campo del archivo del diseñador a un archivo de código subyacente.
        /// </remarks>
        protected global::DevExpress.Web.ASPxEditors.ASPxButton ASPxButton1;
    }
}
