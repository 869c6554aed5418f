/*
 * View model that holds four string values describing a content item and its factor and model ids,
 * each stored through the base class's expression-keyed GetValue and SetValue.
 */
using TORREBEX.WPF.Core;

namespace Bribebex.PTrade.SmartInvest
{
    public class ContentDetailVm : ViewModelBase
    {
        public string ContentType
        {
            get { return GetValue(() => ContentType); }
            set { SetValue(() => ContentType, value); }
        }

        public string ContentDetail
        {
            get { return GetValue(() => ContentDetail); }
            set { SetValue(() => ContentDetail, value); }
        }

        public string FactorId
        {
            get { return GetValue(() => FactorId); }
            set { SetValue(() => FactorId, value); }
        }

        public string ModelId
        {
            get { return GetValue(() => ModelId); }
            set { SetValue(() => ModelId, value); }
        }
    }
}
