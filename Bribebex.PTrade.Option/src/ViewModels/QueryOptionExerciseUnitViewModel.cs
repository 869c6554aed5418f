using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// 可行权单元: the exercise screen's tab (OptionExerciseViewModel's default layout), each right the option
    /// account holds (hold type '0') with the amount of it the counter lets be exercised, asked as the exercise
    /// panel asks it (QueryOptionEnableAmount: a sell of flag 'X' at its exercise price, of the exercise kind).
    /// </summary>
    [NeedUser(UserType = UserType.Option)]
    [Export("OptionQryOptionOrderPlugin", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryOptionExerciseUnitViewModel : QueryPlugin
    {
        public ObservableCollection<OptionExerciseUnit> ExerciseUnits
        {
            get { return GetValue(() => ExerciseUnits); }
            set { SetValue(() => ExerciseUnits, value); }
        }

        public override async void OnOpened()
        {
            await this.OnRefresh();
        }

        protected override async Task Refresh()
        {
            var reply = await OptionUser.TradeData.QueryPositions();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "Error");
                return;
            }
            var company = CompanyService.Instance.GetCompany(OptionUser);
            var units = new List<OptionExerciseUnit>();
            foreach (var position in OptionUser.TradeData.Positions.Where(p => p.HoldType == '0').ToList())
            {
                var enable = await company.QueryOptionEnableAmount(new OptionQryEnAmountRequest(OptionUser)
                {
                    ExchangeType = position.ExchangeType,
                    OptionCode = position.OptionCode,
                    EntrustPrice = company.GetExercisePrice(position),
                    EntrustBS = '2',
                    EntrustOC = 'X',
                    EntrustProp = Default.OPTION_ENTRUST_PROP,
                    EnAmountType = '1'
                });
                // A right whose amount the counter does not answer is left out.
                if (!enable.HasError)
                    units.Add(new OptionExerciseUnit { Position = position, EnableAmount = (enable as Reply<OptionQryEnAmountResponse>).Response.EnableAmount });
            }
            ExerciseUnits = new ObservableCollection<OptionExerciseUnit>(units);
        }
    }

    /// <summary>
    /// A row of the exercisable units: the right held and the amount of it that may be exercised.
    /// </summary>
    public class OptionExerciseUnit
    {
        public OptionQryPositionResponse Position { get; set; }

        public int EnableAmount { get; set; }
    }
}
