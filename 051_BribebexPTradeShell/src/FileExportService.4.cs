using System;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Shell
{
    /// <summary>
    ///     定时自动导出类
    /// </summary>
    public partial class FileExportService
    {
        /// <summary>
        ///     初始化定时导出类
        /// </summary>
        private void InitExport()
        {
            // The unit multiplier is read once, before any per-kind interval is scaled by it, so
            // every scaled interval shares the same unit.
            int interval = GetTimerInterval();
            tradeTime = SettingService.Read<string>("tradeTime");
            dataDir = SettingService.Read<string>("dataPath"); //dataPath
            exportDir = SettingService.Read<string>("exportPath");
            // Convert.ToDateTime returns DateTime.MinValue for a null string and throws
            // FormatException for text it cannot parse. A missing key therefore gives a MinValue
            // window start, but a malformed value stops initialisation here, and none of the later
            // settings are read.
            timer2startTime = Convert.ToDateTime(SettingService.Read<string>("timer2startTime"));
            // This is the end of the daily window. Nothing here checks that it falls after
            // timer2startTime, so a reversed window is kept exactly as configured.
            timer2endTime = Convert.ToDateTime(SettingService.Read<string>("timer2endTime"));
            cacheOneDay = SettingService.Read<bool>("cacheOneDay");
            useTimer2 = SettingService.Read<bool>("useTimer2");
            // This log line runs after both window bounds are parsed, so it records the DateTime
            // values actually in use rather than the raw setting text.
            LogHelper.LogInfo(String.Format("定时导出时间：cacheOneDay={0}，timer2StartTime={1}，timer2EndTime={2}", cacheOneDay, timer2startTime, timer2endTime), "系统");
            exportMarketData = SettingService.Read<bool>("marketDataExport");
            // Interval settings are stored as a count that is multiplied by the shared unit. For
            // example, a setting of 5 with a unit of 1000 gives 5000. Changing what
            // GetTimerInterval returns rescales every interval multiplied this way at once.
            marketDataTimerInterval = SettingService.Read<int>("marketDataTimerInterval") * interval;
            marketDataStockFileName = SettingService.Read<string>("stockFileName");
            marketDataHisFileName = SettingService.Read<string>("marketDataHis");
            exportDeal = SettingService.Read<bool>("tradeDataExport");
            dealTimerInteval = SettingService.Read<int>("tradeDataTimerInterval") * interval;
            dealHisFileName = SettingService.Read<string>("tradeDataHis");
            dealDaFileName = SettingService.Read<string>("tradeDataDa");
            exportPO = SettingService.Read<bool>("orderDataExport");
            poTimerInterval = SettingService.Read<int>("orderDataTimerInterval") * interval;
            poFileNmae = SettingService.Read<string>("orderDataHis");
            poDaFileName = SettingService.Read<string>("orderDataDa");
            exportGETTCOST = SettingService.Read<bool>("gettcostDataExport");
            gettcostTimerInterval = SettingService.Read<int>("gettcostDataTimerInterval") * interval;
            gettcostFileName = SettingService.Read<string>("gettcostDataFileName");
            gettcostHisFileName = SettingService.Read<string>("gettcostDataHis");
            exportPoss = SettingService.Read<bool>("possDataExport");
            possFileName = SettingService.Read<string>("possDataFileName");
            possTimerInterval = SettingService.Read<int>("possDataTimerInterval") * interval;
            possHisFileName = SettingService.Read<string>("possDataHis");
            exportHold = SettingService.Read<bool>("holdDataExport");
            holdHisFileName = SettingService.Read<string>("holdDataHis");
            // Despite its key name, this setting is read as a DateTime. Holdings are exported at a
            // time of day rather than on a repeating interval. The same applies to the other keys
            // read as DateTime below.
            holdExportTime = SettingService.Read<DateTime>("holdDataTimerInterval");
            holdDaFileName = SettingService.Read<string>("holdDataDa");
            bExportDF = SettingService.Read<bool>("dfDataExport");
            dfDaFileName = SettingService.Read<string>("dfDataDa");
            dfTimerInterval = SettingService.Read<int>("dfDataTimerInterval") * interval;
            dfHisFileName = SettingService.Read<string>("dfDataHis");
            exportBJ = SettingService.Read<bool>("bjDataExport");
            bjDaFileName = SettingService.Read<string>("bjDataDa");
            bjTimerInterval = SettingService.Read<int>("bjDataTimerInterval") * interval;
            bjHisFileName = SettingService.Read<string>("bjDataHis");
            exportPL = SettingService.Read<bool>("plDataExport");
            PLFileName = SettingService.Read<string>("plDataFileName");
            PLExportTime = SettingService.Read<DateTime>("plDataTimerInterval");
            PLHisFileName = SettingService.Read<string>("plDataHis");
            bStateExport = SettingService.Read<bool>("tzsjDataExport");
            stateFileName = SettingService.Read<string>("tzsjDataFileName");
            stateExportTime = SettingService.Read<DateTime>("tzsjDataTimerInterval");
            stateHisFileName = SettingService.Read<string>("tzsjDataHis");
            bExportDifData = SettingService.Read<bool>("difDataExport");
            difFileName = SettingService.Read<string>("difDataFileName");
            DifExportTime = SettingService.Read<DateTime>("difDataTimerInterval");
            difHisFileName = SettingService.Read<string>("difDataHis");
            bMemExport = SettingService.Read<bool>("memDataExport");
            memFileName = SettingService.Read<string>("memDataFileName");
            memTimerInterval = SettingService.Read<int>("memDataTimerInterval") * interval;
            memHisFileName = SettingService.Read<string>("memDataHis");
            baccountInfoExport = SettingService.Read<bool>("accountInfoExport");
            AccountInfoFileName = SettingService.Read<string>("accountInfoFileName");
            AccountInfoExportTime = SettingService.Read<DateTime>("accountInfoInterval");
            accountInfoHisFileName = SettingService.Read<string>("accountInfoHisFileName");
            bExportcapityExport = SettingService.Read<bool>("ccpitySafeExport");
            capitySafeFilename = SettingService.Read<string>("ccpitySafeFileName");
            ccpitySafeExportTime = SettingService.Read<DateTime>("ccpitySafeInterval");
            capitySafeHisFileName = SettingService.Read<string>("ccpitySafeHisFileName");
            bExportTradeSafeInfo = SettingService.Read<bool>("tradeRiskInfoExport");
            tradeSafeFileName = SettingService.Read<string>("tradeRiskInfoFileName");
            tradeSafeExportTime = SettingService.Read<DateTime>("tradeRiskInfoInterval");
            tradeSafeHisFileName = SettingService.Read<string>("tradeRiskInfoHisFileName");
            baccountTySafeExport = SettingService.Read<bool>("accountTypeRiskExport");
            accountTySafeFileName = SettingService.Read<string>("accountTypeRiskFileName");
            accountTySafeExportTime = SettingService.Read<DateTime>("accountTypeRiskIInterval");
            accountTySafeHisFileName = SettingService.Read<string>("accountTypeRiskHisFileName");
            postionTySafeExport = SettingService.Read<bool>("postionTypeRiskExport");
            postionSafeFileName = SettingService.Read<string>("postionTypeRiskFileName");
            postionSafeExportTime = SettingService.Read<DateTime>("postionTypeRiskIInterval");
            postionSafeHisFileName = SettingService.Read<string>("postionTypeRiskHisFileName");
            marketTySafeExport = SettingService.Read<bool>("marketTypeRiskExport");
            marketSafeFileName = SettingService.Read<string>("marketTypeRiskFileName");
            marketSafeExportTime = SettingService.Read<DateTime>("marketTypeRiskIInterval");
            marketSafeHisFileName = SettingService.Read<string>("marketTypeRiskHisFileName");
            baccountInfoByCurrncyExport = SettingService.Read<bool>("accountInfoByCurrncyExport");
            // This interval, and the others from here through whPoInterval, are stored as read and
            // are not multiplied by the shared unit. Their values are in whatever unit the setting
            // holds, unlike the scaled intervals above.
            accountInfoByCurrncyInterval = SettingService.Read<int>("accountInfoByCurrncyIInterval");
            accountInfoByCurrncyFileName = SettingService.Read<string>("accountInfoByCurrncyFileName");
            accountInfoByCurrncyHisFileName = SettingService.Read<string>("accountInfoByCurrncyHisFileName");
            exportBdqxInfo = SettingService.Read<bool>("bdqxInfoExport");
            BdqxInfoIInterval = SettingService.Read<int>("bdqxInfoIInterval");
            bdqxInfoFileName = SettingService.Read<string>("bdqxInfoFileName");
            bdqxInfoHisFileName = SettingService.Read<string>("bdqxInfoHisFileName");
            bExportXwxsInfo = SettingService.Read<bool>("xwxsInfoExport");
            xwxsInfoInterval = SettingService.Read<int>("xwxsInfoInterval");
            xwxsInfoFileName = SettingService.Read<string>("xwxsInfoFileName");
            xwxsInfoHisFileName = SettingService.Read<string>("xwxsInfoHisFileName");
            bExportZxqxInfo = SettingService.Read<bool>("zxqxInfoExport");
            zxqxInfoInterval = SettingService.Read<int>("zxqxInfoInterval");
            zxqxInfoFileName = SettingService.Read<string>("zxqxInfoFileName");
            zxqxInfoHisFileName = SettingService.Read<string>("zxqxInfoHisFileName");
            bExportCcqxInfo = SettingService.Read<bool>("ccqxInfoExport");
            ccqxInfoInterval = SettingService.Read<int>("ccqxInfoInterval");
            ccqxInfoFileName = SettingService.Read<string>("ccqxInfoFileName");
            ccqxInfoHisFileName = SettingService.Read<string>("ccqxInfoHisFileName");
            bExportHmqxInfo = SettingService.Read<bool>("hmqxInfoExport");
            hmqxInfoInterval = SettingService.Read<int>("hmqxInfoInterval");
            hmqxInfoFileName = SettingService.Read<string>("hmqxInfoFileName");
            hmqxInfoHisFileName = SettingService.Read<string>("hmqxInfoHisFileName");
            bExportSjqxInfo = SettingService.Read<bool>("sjqxInfoExport");
            sjqxInfoInterval = SettingService.Read<int>("sjqxInfoInterval");
            sjqxInfoFileName = SettingService.Read<string>("sjqxInfoFileName");
            sjqxInfoHisFileName = SettingService.Read<string>("sjqxInfoHisFileName");
            bExportWhDeal = SettingService.Read<bool>("whDealExport");
            whDealInterval = SettingService.Read<int>("whDealInterval");
            whDealFileName = SettingService.Read<string>("whDealFileName");
            whDealHisFileName = SettingService.Read<string>("whDealHisFileName");
            bExportWhPo = SettingService.Read<bool>("whPoExport");
            whPoInterval = SettingService.Read<int>("whPoInterval");
            whPoFileName = SettingService.Read<string>("whPoFileName");
            whPoHisFileName = SettingService.Read<string>("whPoHisFileName");
            bExportCqhzInfo = SettingService.Read<bool>("cqhzInfoExport");
            // The cqhz and dblg exports return to a fixed time of day and are read as DateTime,
            // even though their keys end in "Interval".
            cqhzExportTime = SettingService.Read<DateTime>("cqhzInfoIInterval");
            cqhzInfoFileName = SettingService.Read<string>("cqhzInfoFileName");
            cqhzInfoHisFileName = SettingService.Read<string>("cqhzInfoHisFileName");
            bExportDblg = SettingService.Read<bool>("dblgExport");
            dblgExportTime = SettingService.Read<DateTime>("dblgInterval");
            dblgFileName = SettingService.Read<string>("dblgFileName");
            dblgHisFileName = SettingService.Read<string>("dblgHisFileName");
        }
    }
}
