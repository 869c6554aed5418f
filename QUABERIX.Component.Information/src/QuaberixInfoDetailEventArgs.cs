using QUABERIX.Common.Models;
using System.Windows;


namespace QUABERIX.Component.Information
{
    /// <summary>
    /// QuaberixInfoDetailEventArgs
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Style", "CSE0003:不能用 var 声明。需要标明类型。", Justification = "<挂起>")]
    public class QuaberixInfoDetailEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="info"></param>
        /// <param name="title"></param>
        /// <param name="e"></param>
        public QuaberixInfoDetailEventArgs(InformationModel info, string title, RoutedEvent e)
        {
            // Setting RoutedEvent here lets RaiseEvent route these args without the caller
            // assigning it; a null event makes RaiseEvent throw.
            this.Info = info;
            this.Title = title;
            this.RoutedEvent = e;
        }
        /// <summary>
        /// 详情实体
        /// </summary>
        public InformationModel Info { get; set; }
        /// <summary>
        /// 详情标题
        /// </summary>
        public string Title { get; set; }
    }
}
