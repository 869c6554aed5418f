/*
 * Holds arbitrage entries keyed by integer and saves the whole object as JSON to a fixed file
 * under the container's root path. Nothing is written when validation fails.
 */
using System.IO;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class ArbitrageDataDictObj : Setting
    {
        public ArbitrageDataDictObj()
        {
            ArbitrageDatas = new System.Collections.Generic.Dictionary<int, ArbitrageData>();
        }
        public System.Collections.Generic.Dictionary<int, ArbitrageData> ArbitrageDatas
        {
            get => GetValue(() => ArbitrageDatas);

            set => SetValue(() => ArbitrageDatas, value);
        }


        public override void Save()
        {
            if (!Validate())
            {
                return;
            }
            // Container is cast through object to QCControl, so a container of any other type
            // throws InvalidCastException here.
            string path = System.IO.Path.Combine(((QCControl)(object)Container).GetRootPath(), "状态信息.json");
            JsonHelper.Save<ArbitrageDataDictObj>(this, path);
        }
    }
}
