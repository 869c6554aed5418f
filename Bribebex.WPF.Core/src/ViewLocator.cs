using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.WPF.Core
{
    /// <summary>
    /// Each lookup step is a public delegate field, so callers can replace any single stage.
    /// </summary>
    public static class ViewLocator
    {
        /// <summary>
        /// Locates the view for a specified model instance.
        /// </summary>
        public static Func<object, FrameworkElement> LocateForModel = model => LocateForModelType(model.GetType());
        /// <summary>
        /// Locates the view for a specified model type.
        /// </summary>
        public static Func<Type, FrameworkElement> LocateForModelType = modelType =>
        {
            var viewType = LocateTypeForModelType(modelType);
            if (viewType != null) return GetOrCreateView(viewType);
            // A model without a view shows this placeholder text instead of throwing.
            return new TextBlock() { Text = string.Format("Cannot find view for {0}.", modelType) };
        };
        /// <summary>
        /// Locate type for the view of a specified model type.
        /// </summary>
        public static Func<Type, Type> LocateTypeForModelType = modelType =>
        {
            // Replaces every "ViewModel" occurrence, e.g. App.ViewModels.MainViewModel becomes
            // App.Views.MainView.
            var viewTypeName = TransformName(modelType.FullName);
            var viewType = modelType.Assembly.GetType(viewTypeName);
            if (viewType == null) viewType = AssemblySource.FindTypeByName(viewTypeName);
            return viewType;
        };
        /// <summary>
        /// 使用typeName查找View的全名
        /// </summary>
        public static Func<string, string> TransformName = modelTypeName => modelTypeName.Replace("ViewModel", "View");

        /// <summary>
        /// A container-supplied instance wins; otherwise the view is built through its public
        /// parameterless constructor.
        /// </summary>
        public static Func<Type, FrameworkElement> GetOrCreateView = viewType => IoC.GetAllInstances(viewType).Cast<FrameworkElement>().FirstOrDefault() ?? (FrameworkElement)Activator.CreateInstance(viewType);
    }
}
