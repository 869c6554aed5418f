using System;
using System.Windows;
using System.Linq.Expressions;

namespace Bribebex.WPF.Core {
    /// <summary>
    /// This adds shared services to the view lifecycle. Both are get-only, so consumers cannot swap
    /// the aggregator or the window manager.
    /// </summary>
    public interface IScreen : IViewAware {
        IEventAggregator EventAggregator { get; }
        WindowManager WindowManager { get; }
    }

    /// <summary>
    /// This is the contract between a view model and its view. AttachView supplies View, and
    /// OnOpened and OnClosed follow the hosting window's lifecycle. TryClose takes an optional
    /// result that is passed on to the message box or window caller.
    /// </summary>
    public interface IViewAware {
        /// <summary>
        /// Gets the attached view
        /// </summary>
        /// <value>The view.</value>
        FrameworkElement View { get; }

        /// <summary>
        /// Attaches the view.
        /// </summary>
        void AttachView(FrameworkElement view);

        /// <summary>
        /// Tries to close this instance.
        /// </summary>
        /// <param name="result">An optional result to pass along.</param>
        /// <remarks>Use the <paramref name="result"/> parameter to pass results from the message box or window</remarks>
        void TryClose(bool? result = null);

        /// <summary>
        /// Determines whether this instance can close.
        /// </summary>
        bool CanClose();

        /// <summary>
        /// Focuses a property for user editing.
        /// </summary>
        /// <param name="lambda">The function that evaluates to the property.</param>
        /// <returns>
        /// Whether or not the focus was successful.
        /// </returns>
        bool Focus(Expression<Func<object>> lambda);

        /// <summary>
        /// Called when the window holding the view has been opened.
        /// </summary>
        void OnOpened();

        /// <summary>
        /// Called when the window holding the view has been closed.
        /// </summary>
        void OnClosed();
    }
}
