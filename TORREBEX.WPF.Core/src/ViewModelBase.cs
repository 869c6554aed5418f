using Bribebex.WPF.Core;

namespace TORREBEX.WPF.Core
{
    /// <summary>
    /// View model base: the GetValue(() => X) / SetValue(() => X, value) store and its change
    /// notifications come from BindableBase.
    /// </summary>
    public abstract class ViewModelBase : BindableBase
    {
        /// <summary>Whether the view model's subscriptions end with its view; copied with the settings that carry it.</summary>
        public bool UnsubscribeWhenViewClosed { get; set; }
    }
}
