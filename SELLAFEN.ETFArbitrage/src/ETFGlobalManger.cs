/*
 * Keeps the global ETF arbitrage settings: a rate setting and a modify-price setting, stored
 * through the Editor base's GetValue/SetValue. The constructor creates both settings, and
 * SetContainer passes the container to them. Save writes the whole object as JSON to
 * etfSetting.json in the container's root folder. Save casts Container to QCControl, so it throws
 * if no container of that type has been set.
 */
using QUABERIX.Common.Models;
using TORREBEX.Log;
using SELLAFEN.DataCenter;
using System.ComponentModel;
using System.IO;
using SELLAFEN;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace SELLAFEN.ETFArbitrage
{
    public class ETFGlobalManger:Editor
    {
        public ETFArbitrageRateSetting RateSetting
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                // The lambda names the property, and GetValue and SetValue use that name as the
                // storage key, so the getter and setter must point at the same property.
                return this.GetValue<ETFArbitrageRateSetting>(() => RateSetting);
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                this.SetValue<ETFArbitrageRateSetting>(() => RateSetting, value);
            }
        }

        /// <summary>
        /// 修改价格
        /// </summary>
        public ETFArbitrageModifyPriceSetting PriceSetting
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return this.GetValue<ETFArbitrageModifyPriceSetting>(() => PriceSetting);
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                this.SetValue<ETFArbitrageModifyPriceSetting>(() => PriceSetting, value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ETFGlobalManger()
        {
            // Both settings are created here, so SetContainer can call them without a null check.
            this.RateSetting = new ETFArbitrageRateSetting();
            this.PriceSetting = new ETFArbitrageModifyPriceSetting();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            // The child settings receive the same container as this object.
            this.RateSetting.SetContainer(container);
            this.PriceSetting.SetContainer(container);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Validate()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Save()
        {
            // Validate always returns true, so every call to Save writes the file.
            if (this.Validate())
            {
                // The file name is fixed, so each save overwrites the previous etfSetting.json in
                // that root folder.
                string sortSettingPath = Path.Combine(((QCControl)this.Container).GetRootPath(), "etfSetting.json");

                JsonHelper.Save<ETFGlobalManger>(this,sortSettingPath);
            }

        }

    }
}
