/*
 * A plugin view model that holds one help page path. HtmlPath is read and written through the base
 * Plugin's GetValue/SetValue, passing a lambda that names the property, with no backing field
 * here.
 */
namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public class HelpWindowViewModel : Bribebex.PTrade.Core.Plugin
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public HelpWindowViewModel()
        {
        }

        public string HtmlPath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return base.GetValue<string>(() => HtmlPath); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { base.SetValue<string>(() => HtmlPath, value); }
        }
    }
}
