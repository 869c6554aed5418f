/*
 * Exports OptionGroupTradeViewModel as a non-shared IPlugin tagged with UserType.Option. Its empty
 * constructor leaves all login and account wiring to ArbitrageTool.
 */
using SELLAFEN;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;

namespace Bribebex.PBOXFAST.ArbitrageTool.ViewModels
{
    [Export("OptionGroupTradeViewModel", typeof(IPlugin))]
    [NeedUserAttribute(UserType = UserType.Option)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class OptionGroupTradeViewModel : ArbitrageTool
    {
        #region 构造...
        public OptionGroupTradeViewModel()
            : base()
        {
        }
        #endregion
    }
}
