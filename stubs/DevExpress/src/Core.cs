// Stand-in for DevExpress WPF (DevExpress.Xpf.Core): image lookup and data-controller switches.
using System;
using System.Windows.Markup;

namespace DevExpress.Xpf.Core
{
    /// <summary>Names one of the library's built-in images; the stand-in ships none, so it gives no image.</summary>
    public class DXImageExtension : MarkupExtension
    {
        public string Image { get; set; }
        public override object ProvideValue(IServiceProvider serviceProvider) => null;
    }

    public static class DXGridDataController
    {
        /// <summary>Set to let data sources change off the UI thread without a warning; the stand-in never warns.</summary>
        public static bool DisableThreadingProblemsDetection { get; set; }
    }
}
