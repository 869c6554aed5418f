/*
 * Loads the scheduled-export configuration from SettingService into instance fields in one pass.
 * It starts with the shared paths, the daily time window and the caching and timer switches. It
 * then reads one group per export kind: a bool enable flag, file-name settings, and a schedule
 * value. Each schedule value is either an int count scaled by the unit from GetExportInterval, an
 * int count kept as read, or a DateTime. The unit is fetched first because every scaled count
 * depends on it, and the method validates nothing beyond what the conversions themselves enforce.
 */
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
            // This unit is read once, before any group, so all scaled intervals share the same
            // multiplier. Moving this call below the first scaled read would leave that product
            // using an unassigned value.
            int interval = GetExportInterval();
            // The three string settings below are stored as read. No path or format check happens
            // here, so an empty or malformed value only shows up wherever the field is later used.
            _text02 = SettingService.Read<string>("tradeTime");
            _text03 = SettingService.Read<string>("dataPath"); //dataPath
            _text04 = SettingService.Read<string>("exportPath");
            // Unlike the DateTime settings read further down, the window bounds come in as strings
            // and go through Convert.ToDateTime, which parses with the current culture. A null
            // string yields DateTime.MinValue. Text that cannot be parsed throws FormatException,
            // which stops the method and leaves every field after this point unassigned.
            _time01 = Convert.ToDateTime(SettingService.Read<string>("timer2startTime"));
            // This is the end of the daily window. Nothing here checks that it falls after
            // _time01, so a reversed window is kept exactly as configured.
            _time02 = Convert.ToDateTime(SettingService.Read<string>("timer2endTime"));
            // The two switches are read independently of the window just parsed. Turning useTimer2
            // off does not clear _time01 or _time02.
            _flag01 = SettingService.Read<bool>("cacheOneDay");
            _flag02 = SettingService.Read<bool>("useTimer2");
            // The log runs only after _flag01, _time01 and _time02 are set; placed earlier it
            // would print their previous values. useTimer2 is read just before but is not part of
            // the message. The DateTime values are formatted by String.Format with the default
            // current-culture pattern.
            LogHelper.LogInfo(String.Format("定时导出时间：cacheOneDay={0}，timer2StartTime={1}，timer2EndTime={2}", _flag01, _time01, _time02), "系统");
            // Each export group opens with its enable flag. The flag does not gate the reads that
            // follow, so a disabled export still has its names and schedule loaded.
            _flag05 = SettingService.Read<bool>("marketDataExport");
            // Interval settings are stored as a count that is multiplied by the shared unit. For
            // example, a setting of 5 with a unit of 1000 gives 5000. Changing what
            // GetExportInterval returns rescales every interval multiplied this way at once.
            _count03 = SettingService.Read<int>("marketDataTimerInterval") * interval;
            _text05 = SettingService.Read<string>("stockFileName");
            _text06 = SettingService.Read<string>("marketDataHis");
            _flag07 = SettingService.Read<bool>("tradeDataExport");
            // The product is ordinary int arithmetic. In the default unchecked context, a count
            // large enough to overflow wraps instead of throwing.
            _count05 = SettingService.Read<int>("tradeDataTimerInterval") * interval;
            // The trade group, and the order group after it, each keep two separate name settings,
            // one ending in His and one ending in Da, alongside the scaled interval.
            _text08 = SettingService.Read<string>("tradeDataHis");
            _text09 = SettingService.Read<string>("tradeDataDa");
            _flag09 = SettingService.Read<bool>("orderDataExport");
            _count07 = SettingService.Read<int>("orderDataTimerInterval") * interval;
            _text11 = SettingService.Read<string>("orderDataHis");
            _text12 = SettingService.Read<string>("orderDataDa");
            _flag11 = SettingService.Read<bool>("gettcostDataExport");
            _count09 = SettingService.Read<int>("gettcostDataTimerInterval") * interval;
            // From here on, the groups that have a FileName key store it in its own field next to
            // the His setting. Which of the two a later export uses is not decided here.
            _text14 = SettingService.Read<string>("gettcostDataFileName");
            _text15 = SettingService.Read<string>("gettcostDataHis");
            _flag13 = SettingService.Read<bool>("possDataExport");
            _text17 = SettingService.Read<string>("possDataFileName");
            _count11 = SettingService.Read<int>("possDataTimerInterval") * interval;
            _text18 = SettingService.Read<string>("possDataHis");
            _flag15 = SettingService.Read<bool>("holdDataExport");
            _text20 = SettingService.Read<string>("holdDataHis");
            // Although its key ends in TimerInterval, this value is read as a DateTime, not an int
            // count, so the shared unit never applies to it. The same holds for every setting
            // stored in _time03 through _time14.
            _time03 = SettingService.Read<DateTime>("holdDataTimerInterval");
            _text21 = SettingService.Read<string>("holdDataDa");
            _flag17 = SettingService.Read<bool>("dfDataExport");
            _text23 = SettingService.Read<string>("dfDataDa");
            _count13 = SettingService.Read<int>("dfDataTimerInterval") * interval;
            _text24 = SettingService.Read<string>("dfDataHis");
            _flag19 = SettingService.Read<bool>("bjDataExport");
            _text26 = SettingService.Read<string>("bjDataDa");
            _count15 = SettingService.Read<int>("bjDataTimerInterval") * interval;
            _text27 = SettingService.Read<string>("bjDataHis");
            _flag21 = SettingService.Read<bool>("plDataExport");
            _text29 = SettingService.Read<string>("plDataFileName");
            // The pl, tzsj and dif groups follow the same DateTime pattern as holdData rather than
            // the scaled-count pattern used by df and bj just above.
            _time04 = SettingService.Read<DateTime>("plDataTimerInterval");
            _text30 = SettingService.Read<string>("plDataHis");
            _flag23 = SettingService.Read<bool>("tzsjDataExport");
            _text32 = SettingService.Read<string>("tzsjDataFileName");
            _time05 = SettingService.Read<DateTime>("tzsjDataTimerInterval");
            _text33 = SettingService.Read<string>("tzsjDataHis");
            _flag25 = SettingService.Read<bool>("difDataExport");
            _text35 = SettingService.Read<string>("difDataFileName");
            _time06 = SettingService.Read<DateTime>("difDataTimerInterval");
            _text36 = SettingService.Read<string>("difDataHis");
            _flag27 = SettingService.Read<bool>("memDataExport");
            _text38 = SettingService.Read<string>("memDataFileName");
            _count17 = SettingService.Read<int>("memDataTimerInterval") * interval;
            _text39 = SettingService.Read<string>("memDataHis");
            _flag29 = SettingService.Read<bool>("accountInfoExport");
            _text41 = SettingService.Read<string>("accountInfoFileName");
            // From accountInfo onward, the key names switch to the FileName/HisFileName pair
            // instead of the shorter His or Da suffixes. The field order follows the key order
            // within each group.
            _time07 = SettingService.Read<DateTime>("accountInfoInterval");
            _text42 = SettingService.Read<string>("accountInfoHisFileName");
            _flag31 = SettingService.Read<bool>("ccpitySafeExport");
            _text44 = SettingService.Read<string>("ccpitySafeFileName");
            _time08 = SettingService.Read<DateTime>("ccpitySafeInterval");
            _text45 = SettingService.Read<string>("ccpitySafeHisFileName");
            _flag33 = SettingService.Read<bool>("tradeRiskInfoExport");
            _text47 = SettingService.Read<string>("tradeRiskInfoFileName");
            _time09 = SettingService.Read<DateTime>("tradeRiskInfoInterval");
            _text48 = SettingService.Read<string>("tradeRiskInfoHisFileName");
            _flag35 = SettingService.Read<bool>("accountTypeRiskExport");
            _text50 = SettingService.Read<string>("accountTypeRiskFileName");
            _time10 = SettingService.Read<DateTime>("accountTypeRiskIInterval");
            _text51 = SettingService.Read<string>("accountTypeRiskHisFileName");
            _flag37 = SettingService.Read<bool>("postionTypeRiskExport");
            _text53 = SettingService.Read<string>("postionTypeRiskFileName");
            _time11 = SettingService.Read<DateTime>("postionTypeRiskIInterval");
            _text54 = SettingService.Read<string>("postionTypeRiskHisFileName");
            _flag39 = SettingService.Read<bool>("marketTypeRiskExport");
            _text56 = SettingService.Read<string>("marketTypeRiskFileName");
            _time12 = SettingService.Read<DateTime>("marketTypeRiskIInterval");
            _text57 = SettingService.Read<string>("marketTypeRiskHisFileName");
            _flag41 = SettingService.Read<bool>("accountInfoByCurrncyExport");
            // This interval, and the others from here through _count35, are stored as read and
            // are not multiplied by the shared unit. Their values are in whatever unit the setting
            // holds, unlike the scaled intervals above.
            _count19 = SettingService.Read<int>("accountInfoByCurrncyIInterval");
            // Like _count19, the name fields in this and the following unscaled groups are read
            // after the interval, so the read order inside a group is not uniform across the
            // method.
            _text59 = SettingService.Read<string>("accountInfoByCurrncyFileName");
            _text60 = SettingService.Read<string>("accountInfoByCurrncyHisFileName");
            _flag43 = SettingService.Read<bool>("bdqxInfoExport");
            _count21 = SettingService.Read<int>("bdqxInfoIInterval");
            _text62 = SettingService.Read<string>("bdqxInfoFileName");
            _text63 = SettingService.Read<string>("bdqxInfoHisFileName");
            _flag45 = SettingService.Read<bool>("xwxsInfoExport");
            _count23 = SettingService.Read<int>("xwxsInfoInterval");
            _text65 = SettingService.Read<string>("xwxsInfoFileName");
            _text66 = SettingService.Read<string>("xwxsInfoHisFileName");
            _flag47 = SettingService.Read<bool>("zxqxInfoExport");
            _count25 = SettingService.Read<int>("zxqxInfoInterval");
            _text68 = SettingService.Read<string>("zxqxInfoFileName");
            _text69 = SettingService.Read<string>("zxqxInfoHisFileName");
            _flag49 = SettingService.Read<bool>("ccqxInfoExport");
            _count27 = SettingService.Read<int>("ccqxInfoInterval");
            _text71 = SettingService.Read<string>("ccqxInfoFileName");
            _text72 = SettingService.Read<string>("ccqxInfoHisFileName");
            _flag51 = SettingService.Read<bool>("hmqxInfoExport");
            _count29 = SettingService.Read<int>("hmqxInfoInterval");
            _text74 = SettingService.Read<string>("hmqxInfoFileName");
            _text75 = SettingService.Read<string>("hmqxInfoHisFileName");
            _flag53 = SettingService.Read<bool>("sjqxInfoExport");
            _count31 = SettingService.Read<int>("sjqxInfoInterval");
            _text77 = SettingService.Read<string>("sjqxInfoFileName");
            _text78 = SettingService.Read<string>("sjqxInfoHisFileName");
            _flag55 = SettingService.Read<bool>("whDealExport");
            _count33 = SettingService.Read<int>("whDealInterval");
            _text80 = SettingService.Read<string>("whDealFileName");
            _text81 = SettingService.Read<string>("whDealHisFileName");
            _flag57 = SettingService.Read<bool>("whPoExport");
            _count35 = SettingService.Read<int>("whPoInterval");
            _text83 = SettingService.Read<string>("whPoFileName");
            _text84 = SettingService.Read<string>("whPoHisFileName");
            _flag59 = SettingService.Read<bool>("cqhzInfoExport");
            // After the unscaled int run ends at whPo, the cqhz and dblg groups go back to
            // DateTime schedules.
            _time13 = SettingService.Read<DateTime>("cqhzInfoIInterval");
            _text86 = SettingService.Read<string>("cqhzInfoFileName");
            _text87 = SettingService.Read<string>("cqhzInfoHisFileName");
            _flag61 = SettingService.Read<bool>("dblgExport");
            _time14 = SettingService.Read<DateTime>("dblgInterval");
            _text89 = SettingService.Read<string>("dblgFileName");
            // This is the last read. The method returns nothing and checks no combination of
            // settings, such as an enabled export with an empty file name or a zero interval.
            _text90 = SettingService.Read<string>("dblgHisFileName");
        }
    }
}
