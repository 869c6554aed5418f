using System.Windows;

namespace SELLAFEN.Themes
{
    /// <summary>
    /// Resource keys shared by the SELLAFEN modules; each module's own keys class derives from it.
    /// The two dialog keys can be pointed at another template before a dialog is opened.
    /// </summary>
    public class ThemeKeys
    {
        private static ComponentResourceKey datagridTemplateKey = new ComponentResourceKey(typeof(ThemeKeys), "DatagridTemplateKey");
        private static ComponentResourceKey summaryRegionTemplateKey = new ComponentResourceKey(typeof(ThemeKeys), "SummaryRegionTemplateKey");

        public static ComponentResourceKey DatagridTemplateKey
        {
            get { return datagridTemplateKey; }
            set { datagridTemplateKey = value; }
        }

        public static ComponentResourceKey SummaryRegionTemplateKey
        {
            get { return summaryRegionTemplateKey; }
            set { summaryRegionTemplateKey = value; }
        }
    }
}
