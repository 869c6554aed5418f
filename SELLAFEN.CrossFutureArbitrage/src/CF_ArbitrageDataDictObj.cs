/*
 * Holds every CF_ArbitrageData keyed by string in one Setting, so the whole collection is saved
 * together through the entrust data store.
 */
using System.Collections.Generic;
using System.IO;
using SELLAFEN.DataCenter;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class CF_ArbitrageDataDictObj:Setting
    {        
        public CF_ArbitrageDataDictObj()
        {            
            ArbitrageDatas = new Dictionary<string, CF_ArbitrageData>();
        }        
        /// <summary>
        /// 股指交叉套利数据集
        /// </summary>
        public Dictionary<string,CF_ArbitrageData> ArbitrageDatas
        {
            get { return GetValue(() => ArbitrageDatas); }
            set { SetValue(() => ArbitrageDatas, value); }
        }
        /// <summary>
        /// 保存跨品种套利数据
        /// </summary>
        public override void Save()
        {
            // If Validate fails, Save returns without writing anything.
            if (!Validate())
            {
                return;
            }
            string path = Path.Combine(Container.GetRootPath(), Configuration.Path);
            // The data is stored under the cash account's ID, together with the configured project
            // name and path.
            SELLAFENContext.EntrustData.Save(Container.GetAccount(OptionGroupAccountType.Cash).AccountID, Configuration.ProjectName, Configuration.Path, this);
        }        
    }
}
