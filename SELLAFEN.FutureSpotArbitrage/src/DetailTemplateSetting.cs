/*
 * Holds one named arbitrage template: submit timing, per-order maximum amounts, multi-calculation
 * and submit-most flags, plus child build/close, limit and hit settings. The constructor creates
 * the children with timing defaults. SetContainer later attaches the children to the owning
 * FutureSpotSetting and resolves the build/close setting's stored template IDs into live objects
 * from that setting's portfolio and ETF template lists. Validate only delegates to the build/close
 * child.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Linq;
namespace SELLAFEN.FutureSpotArbitrage
{
    public class DetailTemplateSetting : Setting
    {
        public DetailTemplateSetting()
        {
            BuildCloseSetting = new BuildCloseSetting();
            DetailLimitSetting = new DetailLimitSet();
            DetailHitSetting = new DetailHitSet();
            DetailHitSetting.SetContainer((FutureSpotSetting)Container);
            IsSelected = false;

            // All three timing values start at 10000 until a caller or deserialization overwrites
            // them.
            FutureReSubmitTime = 10000;
            SpotReSubmitTime = 10000;
            SubmitIntervalTime = 10000;

            DetailLimitSetting.SetContainer((FutureSpotSetting)Container);
        }

        public int FutureReSubmitTime
        {
            get { return GetValue(() => FutureReSubmitTime); }
            set { SetValue(() => FutureReSubmitTime, value); }
        }

        public int SpotReSubmitTime
        {
            get { return GetValue(() => SpotReSubmitTime); }
            set { SetValue(() => SpotReSubmitTime, value); }
        }

        public int SubmitIntervalTime
        {
            get { return GetValue(() => SubmitIntervalTime); }
            set { SetValue(() => SubmitIntervalTime, value); }
        }

        public bool IsBuildCalMulti
        {
            get { return GetValue(() => IsBuildCalMulti); }
            set { SetValue(() => IsBuildCalMulti, value); }
        }

        public bool IsCloseCalMulti
        {
            get { return GetValue(() => IsCloseCalMulti); }
            set { SetValue(() => IsCloseCalMulti, value); }
        }

        public bool IsBulidSubmitMost
        {
            get { return GetValue(() => IsBulidSubmitMost); }
            set { SetValue(() => IsBulidSubmitMost, value); }
        }

        public bool IsCloseSubmitMost
        {
            get { return GetValue(() => IsCloseSubmitMost); }
            set { SetValue(() => IsCloseSubmitMost, value); }
        }

        public int BuildPerMaxAmount
        {
            get { return GetValue(() => BuildPerMaxAmount); }
            set { SetValue(() => BuildPerMaxAmount, value); }
        }

        public int ClosePerMaxAmount
        {
            get { return GetValue(() => ClosePerMaxAmount); }
            set { SetValue(() => ClosePerMaxAmount, value); }
        }

        /// <summary>
        /// JsonIgnore keeps the selection state out of Newtonsoft serialization, so a reloaded
        /// template keeps the false set by the constructor.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get { return GetValue(() => IsSelected); }
            set { SetValue(() => IsSelected, value); }
        }

        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }

        public string TemplateID
        {
            get { return GetValue(() => TemplateID); }
            set { SetValue(() => TemplateID, value); }
        }

        public BuildCloseSetting BuildCloseSetting
        {
            get { return GetValue(() => BuildCloseSetting); }
            set { SetValue(() => BuildCloseSetting, value); }
        }

        public DetailLimitSet DetailLimitSetting
        {
            get { return GetValue(() => DetailLimitSetting); }
            set { SetValue(() => DetailLimitSetting, value); }
        }

        public DetailHitSet DetailHitSetting
        {
            get { return GetValue(() => DetailHitSetting); }
            set { SetValue(() => DetailHitSetting, value); }
        }

        /// <summary>
        /// base.SetContainer must run first because the following casts read Container; the
        /// container has to be a FutureSpotSetting or the casts throw.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            // The hit, limit and build/close settings are rewired.
            DetailHitSetting.SetContainer((FutureSpotSetting)Container);
            DetailLimitSetting.SetContainer(container);

            BuildCloseSetting.SetContainer(container);
            // TemplateID is copied only at wiring time, so a template ID assigned after
            // SetContainer does not reach the build/close child.
            BuildCloseSetting.TemplateID = TemplateID;

            ObservableCollection<DetailComInfo> listDetail = ((FutureSpotSetting)Container).PortfolioSetting.PortfiloList;
            // Stored template IDs are matched against the portfolio list by equality; for example,
            // a BuildSpotTemplateID equal to an entry's TemplateID makes that entry the
            // BuildSpotCode. When nothing matches, the previous BuildSpotCode or CloseSpot is kept
            // rather than cleared.
            DetailComInfo buildSpot = listDetail.FirstOrDefault(a => a.TemplateID == BuildCloseSetting.BuildSpotTemplateID);
            if (buildSpot != null)
            {
                BuildCloseSetting.BuildSpotCode = buildSpot;
            }
            DetailComInfo closeSpot = listDetail.FirstOrDefault(a => a.TemplateID == BuildCloseSetting.CloseSpotTemplateID);
            if (closeSpot != null)
            {
                BuildCloseSetting.CloseSpot = closeSpot;
            }

            ObservableCollection<EtfDetailTemplateSetting> listEtf = ((FutureSpotSetting)Container).EtfTempSetting.EtfTemplateList;
            // The ETF template is resolved the same way from the container's ETF template list and
            // is likewise left unchanged when no ID matches.
            EtfDetailTemplateSetting etfSetting = listEtf.FirstOrDefault(a => a.TemplateID == BuildCloseSetting.EtfTemplateID);
            if (etfSetting != null)
            {
                BuildCloseSetting.EtfTemplate = etfSetting;
            }
        }

        /// <summary>
        /// Limit and hit children are not checked here; only a failed build/close validation makes
        /// the template invalid.
        /// </summary>
        public override bool Validate()
        {
            if (!BuildCloseSetting.Validate())
            {
                return false;
            }
            return true;
        }
    }
}
