/*
 * Refreshes FileExportService's cached export settings from SettingService whenever a
 * ConfigChangedMessage arrives. Every call first reloads the same general values (begin time, two
 * templates, a flag, the export date range and the folder auto-open flag) and logs three of them.
 * It then runs a long chain of independent if/else-if pairs, each keyed on the message's
 * ConfigName. In each pair, one key reloads that group's primary value (an int mode with its order
 * type reset to 0, or a DateTime), and a set of other keys reloads that group's account flag,
 * money type and remark. Only the first two groups go on to call other methods of the class.
 */
using System;
using System.Runtime.CompilerServices;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        #region 系统参数设置读取赋值

      /// <summary>
      /// NoInlining keeps this handler as its own frame rather than letting the JIT fold it into
      /// callers. The parameter is read only for ConfigName; no other member of the message is
      /// used.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      private void ConfigChanged(ConfigChangedMessage a)
      {
          // These seven reads run for every message, whatever ConfigName is, so these fields are
          // current after any settings change.
          tradeBeginTime = SettingService.Read<string>(EncryptedStrings.Get(1264));
          // The batch and daily bank templates are reloaded together as plain strings, with no
          // check for empty values.
          bankPerBatchTemplate = SettingService.Read<string>(EncryptedStrings.Get(1352));
          bankPerDayTemplate = SettingService.Read<string>(EncryptedStrings.Get(1456));
          // isIpOkay is read as a bool and is one of the three values written to the log below.
          isIpOkay = SettingService.Read<bool>(EncryptedStrings.Get(1556));
          // Convert.ToDateTime turns a null string into DateTime.MinValue and throws
          // FormatException on text it cannot parse. A throw here aborts the handler before
          // ExportStartDate and every group below are refreshed.
          ExportEndDate = Convert.ToDateTime(SettingService.Read<string>(EncryptedStrings.Get(1650)));
          // The start date is read after the end date, and nothing here checks that start is not
          // later than end.
          ExportStartDate = Convert.ToDateTime(SettingService.Read<string>(EncryptedStrings.Get(1736)));
          // This key also appears in the first two groups' else-if conditions below. A change to
          // it therefore reruns their export and import calls, not just this flag.
          IsExportFolderAutoOpen = SettingService.Read<bool>(EncryptedStrings.Get(1820));
          // The format arguments are passed in the order flag, end date, start date. The
          // placeholders in the format string must follow that order. The second string goes to
          // LogInfo as its second argument.
          LogHelper.LogInfo(string.Format(EncryptedStrings.Get(1918), isIpOkay, ExportEndDate, ExportStartDate), EncryptedStrings.Get(2010));

          // Each group is a separate if statement, so all groups are tested on every call. Inside
          // a group, the if/else-if lets a name match at most one branch. The == comparison on
          // strings is ordinal and case-sensitive.
          if (a.ConfigName == EncryptedStrings.Get(2052))
          {
              // The key that triggers this branch is also the key read here. The int value
              // replaces the previous mode outright.
              isMainForceCloseStock = SettingService.Read<int>(EncryptedStrings.Get(2052));
              // The matching order type goes back to 0 every time the mode is reloaded, even if
              // the stored mode did not change.
              orderTypeMainForceCloseStock = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(2150) || a.ConfigName == EncryptedStrings.Get(2248) || a.ConfigName == EncryptedStrings.Get(2342) || a.ConfigName == EncryptedStrings.Get(1820))
          {
              // This branch runs when any of three group keys changes, or when the shared
              // auto-open key from above changes. All three group fields are reread together, so
              // they stay consistent with one another.
              chkMainForceCloseStockAccount = SettingService.Read<bool>(EncryptedStrings.Get(2150));
              mainForceCloseStockMoneyType = SettingService.Read<string>(EncryptedStrings.Get(2248));
              mainForceCloseStockRemark = SettingService.Read<string>(EncryptedStrings.Get(2342));

              // The flag just read decides the work that follows. The continuation check runs
              // either way, and the date-based export runs only when the flag is true.
              if (chkMainForceCloseStockAccount)
              {
                  // The check is called before the export, so when the flag is set the export sees
                  // the state the check leaves behind.
                  IsExportingAccountInfoByContinuation();
                  ExportFileByDateForAccountContinuation();
              }
              else
              {
                  // With the flag off, only the check runs and no export by date is started.
                  IsExportingAccountInfoByContinuation();
              }
          }

          // This group is tested even when the first group matched. A shared key can therefore
          // trigger work in both groups in one call.
          if (a.ConfigName == EncryptedStrings.Get(2444))
          {
              // As in the first group, the int mode is reread and its order type is reset to 0.
              isAccessForceCloseStock = SettingService.Read<int>(EncryptedStrings.Get(2444));
              orderTypeAccessForceCloseStock = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(2536) || a.ConfigName == EncryptedStrings.Get(2628) || a.ConfigName == EncryptedStrings.Get(2716) || a.ConfigName == EncryptedStrings.Get(1820))
          {
              // This condition also includes the auto-open key. Example: a message whose
              // ConfigName is that key reloads the general values, runs the first group's check
              // (plus its export if flagged), then this group's batch import (plus its daily
              // import if flagged), in that order.
              chkAccessForceCloseStockAccount = SettingService.Read<bool>(EncryptedStrings.Get(2536));
              accessForceCloseStockMoneyType = SettingService.Read<string>(EncryptedStrings.Get(2628));
              accessForceCloseStockRemark = SettingService.Read<string>(EncryptedStrings.Get(2716));

              // The batch import runs in both branches. The daily import is added after it only
              // when this group's flag is true.
              if (chkAccessForceCloseStockAccount)
              {
                  // Batch comes first, then day. Swapping the order changes what the daily import
                  // runs after.
                  ImportAccountAsyBatch();
                  ImportAccountAsyDay();
              }
              else
              {
                  // With the flag off, only the batch import is started.
                  ImportAccountAsyBatch();
              }
          }

          // From here on, no group's condition includes the auto-open key, and no group calls
          // other methods. Each only refreshes its own fields.
          if (a.ConfigName == EncryptedStrings.Get(2812))
          {
              // This group follows the same int mode plus order-type reset pattern as the first
              // two.
              isCompeteAsk = SettingService.Read<int>(EncryptedStrings.Get(2812));
              orderTypeCompeteAsk = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(2904) || a.ConfigName == EncryptedStrings.Get(2996) || a.ConfigName == EncryptedStrings.Get(3084))
          {
              // This group's flag, money type and remark are reread together whenever any one of
              // its three keys changes.
              chkCompeteAskAccount = SettingService.Read<bool>(EncryptedStrings.Get(2904));
              competeAskMoneyType = SettingService.Read<string>(EncryptedStrings.Get(2996));
              competeAskRemark = SettingService.Read<string>(EncryptedStrings.Get(3084));
          }

          if (a.ConfigName == EncryptedStrings.Get(3180))
          {
              // Same mode and reset handling, applied to this group's own fields.
              isCompeteBid = SettingService.Read<int>(EncryptedStrings.Get(3180));
              orderTypeCompeteBid = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(3272) || a.ConfigName == EncryptedStrings.Get(3364) || a.ConfigName == EncryptedStrings.Get(3452))
          {
              chkCompeteBidAccount = SettingService.Read<bool>(EncryptedStrings.Get(3272));
              competeBidMoneyType = SettingService.Read<string>(EncryptedStrings.Get(3364));
              competeBidRemark = SettingService.Read<string>(EncryptedStrings.Get(3452));
          }

          if (a.ConfigName == EncryptedStrings.Get(3548))
          {
              // Same mode and reset handling, applied to this group's own fields.
              isEntrust = SettingService.Read<int>(EncryptedStrings.Get(3548));
              orderTypeEntrust = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(3648) || a.ConfigName == EncryptedStrings.Get(3748) || a.ConfigName == EncryptedStrings.Get(3844))
          {
              chkEntrustAccount = SettingService.Read<bool>(EncryptedStrings.Get(3648));
              entrustMoneyType = SettingService.Read<string>(EncryptedStrings.Get(3748));
              entrustRemark = SettingService.Read<string>(EncryptedStrings.Get(3844));
          }

          // Time-valued groups read a DateTime for the primary key and have no order type to
          // reset.
          if (a.ConfigName == EncryptedStrings.Get(3948))
          {
              // Only this field changes on a match. The group's account fields keep their earlier
              // values.
              tradeTendencyTime = SettingService.Read<DateTime>(EncryptedStrings.Get(3948));
          }
          else if (a.ConfigName == EncryptedStrings.Get(4040) || a.ConfigName == EncryptedStrings.Get(4140) || a.ConfigName == EncryptedStrings.Get(4236))
          {
              chkTradeTendencyAccount = SettingService.Read<bool>(EncryptedStrings.Get(4040));
              tradeTendencyMoneyType = SettingService.Read<string>(EncryptedStrings.Get(4140));
              tradeTendencyRemark = SettingService.Read<string>(EncryptedStrings.Get(4236));
          }

          // Same int mode plus reset pattern as above.
          if (a.ConfigName == EncryptedStrings.Get(4340))
          {
              isAudit = SettingService.Read<int>(EncryptedStrings.Get(4340));
              orderTypeAudit = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(4440) || a.ConfigName == EncryptedStrings.Get(4540) || a.ConfigName == EncryptedStrings.Get(4636))
          {
              chkAuditAccount = SettingService.Read<bool>(EncryptedStrings.Get(4440));
              auditMoneyType = SettingService.Read<string>(EncryptedStrings.Get(4540));
              auditRemark = SettingService.Read<string>(EncryptedStrings.Get(4636));
          }

          if (a.ConfigName == EncryptedStrings.Get(4740))
          {
              isBroke = SettingService.Read<int>(EncryptedStrings.Get(4740));
              orderTypeBroke = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(4838) || a.ConfigName == EncryptedStrings.Get(4936) || a.ConfigName == EncryptedStrings.Get(5030))
          {
              chkBrokeAccount = SettingService.Read<bool>(EncryptedStrings.Get(4838));
              brokeMoneyType = SettingService.Read<string>(EncryptedStrings.Get(4936));
              brokeRemark = SettingService.Read<string>(EncryptedStrings.Get(5030));
          }

          // The next two groups each hold a single time field, refreshed only when its own key is
          // named.
          if (a.ConfigName == EncryptedStrings.Get(5132))
          {
              filterBeginTime = SettingService.Read<DateTime>(EncryptedStrings.Get(5132));
          }
          else if (a.ConfigName == EncryptedStrings.Get(5224) || a.ConfigName == EncryptedStrings.Get(5324) || a.ConfigName == EncryptedStrings.Get(5420))
          {
              chkFilterBeginAccount = SettingService.Read<bool>(EncryptedStrings.Get(5224));
              filterBeginMoneyType = SettingService.Read<string>(EncryptedStrings.Get(5324));
              filterBeginRemark = SettingService.Read<string>(EncryptedStrings.Get(5420));
          }
          // This group sits directly after the previous one, but it is still a separate if
          // statement and is always tested.
          if (a.ConfigName == EncryptedStrings.Get(5524))
          {
              filterEndTime = SettingService.Read<DateTime>(EncryptedStrings.Get(5524));
          }
          else if (a.ConfigName == EncryptedStrings.Get(5618) || a.ConfigName == EncryptedStrings.Get(5720) || a.ConfigName == EncryptedStrings.Get(5818))
          {
              chkFilterEndAccount = SettingService.Read<bool>(EncryptedStrings.Get(5618));
              filterEndMoneyType = SettingService.Read<string>(EncryptedStrings.Get(5720));
              filterEndRemark = SettingService.Read<string>(EncryptedStrings.Get(5818));
          }

          if (a.ConfigName == EncryptedStrings.Get(5924))
          {
              handleBeginTime = SettingService.Read<DateTime>(EncryptedStrings.Get(5924));
          }
          else if (a.ConfigName == EncryptedStrings.Get(6030) || a.ConfigName == EncryptedStrings.Get(6144) || a.ConfigName == EncryptedStrings.Get(6254))
          {
              chkHandleBeginAccount = SettingService.Read<bool>(EncryptedStrings.Get(6030));
              handleBeginMoneyType = SettingService.Read<string>(EncryptedStrings.Get(6144));
              handleBeginRemark = SettingService.Read<string>(EncryptedStrings.Get(6254));
          }

          // Same int mode plus reset pattern as above.
          if (a.ConfigName == EncryptedStrings.Get(6372))
          {
              isPtradeClose = SettingService.Read<int>(EncryptedStrings.Get(6372));
              orderTypePtradeClose = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(6474) || a.ConfigName == EncryptedStrings.Get(6576) || a.ConfigName == EncryptedStrings.Get(6674))
          {
              chkPtradeCloseAccount = SettingService.Read<bool>(EncryptedStrings.Get(6474));
              ptradeCloseMoneyType = SettingService.Read<string>(EncryptedStrings.Get(6576));
              ptradeCloseRemark = SettingService.Read<string>(EncryptedStrings.Get(6674));
          }

          // Time group: only the DateTime field is refreshed on its key.
          if (a.ConfigName == EncryptedStrings.Get(6780))
          {
              handleEndTime = SettingService.Read<DateTime>(EncryptedStrings.Get(6780));
          }
          else if (a.ConfigName == EncryptedStrings.Get(6876) || a.ConfigName == EncryptedStrings.Get(6980) || a.ConfigName == EncryptedStrings.Get(7080))
          {
              chkHandleEndAccount = SettingService.Read<bool>(EncryptedStrings.Get(6876));
              handleEndMoneyType = SettingService.Read<string>(EncryptedStrings.Get(6980));
              handleEndRemark = SettingService.Read<string>(EncryptedStrings.Get(7080));
          }

          // Time group: only the DateTime field is refreshed on its key.
          if (a.ConfigName == EncryptedStrings.Get(7188))
          {
              ptradeEndTime = SettingService.Read<DateTime>(EncryptedStrings.Get(7188));
          }
          else if (a.ConfigName == EncryptedStrings.Get(7284) || a.ConfigName == EncryptedStrings.Get(7388) || a.ConfigName == EncryptedStrings.Get(7488))
          {
              chkPtradeEndAccount = SettingService.Read<bool>(EncryptedStrings.Get(7284));
              ptradeEndMoneyType = SettingService.Read<string>(EncryptedStrings.Get(7388));
              ptradeEndRemark = SettingService.Read<string>(EncryptedStrings.Get(7488));
          }

          // The two copy-time groups below each reload only their own DateTime, or their own
          // account fields.
          if (a.ConfigName == EncryptedStrings.Get(7596))
          {
              lastCopyTime = SettingService.Read<DateTime>(EncryptedStrings.Get(7596));
          }
          else if (a.ConfigName == EncryptedStrings.Get(7698) || a.ConfigName == EncryptedStrings.Get(7808) || a.ConfigName == EncryptedStrings.Get(7914))
          {
              chkLastCopyAccount = SettingService.Read<bool>(EncryptedStrings.Get(7698));
              lastCopyMoneyType = SettingService.Read<string>(EncryptedStrings.Get(7808));
              lastCopyRemark = SettingService.Read<string>(EncryptedStrings.Get(7914));
          }
          // Time group for the next copy time; it is independent of the previous group's fields.
          if (a.ConfigName == EncryptedStrings.Get(8028))
          {
              nextCopyTime = SettingService.Read<DateTime>(EncryptedStrings.Get(8028));
          }
          else if (a.ConfigName == EncryptedStrings.Get(8118) || a.ConfigName == EncryptedStrings.Get(8216) || a.ConfigName == EncryptedStrings.Get(8310))
          {
              chkNextCopyAccount = SettingService.Read<bool>(EncryptedStrings.Get(8118));
              nextCopyMoneyType = SettingService.Read<string>(EncryptedStrings.Get(8216));
              nextCopyRemark = SettingService.Read<string>(EncryptedStrings.Get(8310));
          }
          // Time group: only the DateTime field is refreshed on its key.
          if (a.ConfigName == EncryptedStrings.Get(8412))
          {
              handlePtradeEndTime = SettingService.Read<DateTime>(EncryptedStrings.Get(8412));
          }
          else if (a.ConfigName == EncryptedStrings.Get(8516) || a.ConfigName == EncryptedStrings.Get(8628) || a.ConfigName == EncryptedStrings.Get(8736))
          {
              chkHandlePtradeEndAccount = SettingService.Read<bool>(EncryptedStrings.Get(8516));
              handlePtradeEndMoneyType = SettingService.Read<string>(EncryptedStrings.Get(8628));
              handlePtradeEndRemark = SettingService.Read<string>(EncryptedStrings.Get(8736));
          }
          // Time group for the download start. Its counterpart for the download end comes later in
          // the chain.
          if (a.ConfigName == EncryptedStrings.Get(8852))
          {
              downloadBeginTime = SettingService.Read<DateTime>(EncryptedStrings.Get(8852));
          }
          else if (a.ConfigName == EncryptedStrings.Get(8950) || a.ConfigName == EncryptedStrings.Get(9056) || a.ConfigName == EncryptedStrings.Get(9158))
          {
              chkDownloadBeginAccount = SettingService.Read<bool>(EncryptedStrings.Get(8950));
              downloadBeginMoneyType = SettingService.Read<string>(EncryptedStrings.Get(9056));
              downloadBeginRemark = SettingService.Read<string>(EncryptedStrings.Get(9158));
          }
          // Same int mode plus reset pattern as above.
          if (a.ConfigName == EncryptedStrings.Get(9268))
          {
              isExportFileAfterClose = SettingService.Read<int>(EncryptedStrings.Get(9268));
              orderTypeExportFileAfterClose = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(9374) || a.ConfigName == EncryptedStrings.Get(9480) || a.ConfigName == EncryptedStrings.Get(9582))
          {
              chkExportFileAfterCloseAccount = SettingService.Read<bool>(EncryptedStrings.Get(9374));
              exportFileAfterCloseMoneyType = SettingService.Read<string>(EncryptedStrings.Get(9480));
              exportFileAfterCloseRemark = SettingService.Read<string>(EncryptedStrings.Get(9582));
          }

          // Same int mode plus reset pattern as above.
          if (a.ConfigName == EncryptedStrings.Get(9692))
          {
              isExportFile = SettingService.Read<int>(EncryptedStrings.Get(9692));
              orderTypeExportFile = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(9792) || a.ConfigName == EncryptedStrings.Get(9892) || a.ConfigName == EncryptedStrings.Get(9988))
          {
              chkExportFileAccount = SettingService.Read<bool>(EncryptedStrings.Get(9792));
              exportFileMoneyType = SettingService.Read<string>(EncryptedStrings.Get(9892));
              exportFileRemark = SettingService.Read<string>(EncryptedStrings.Get(9988));
          }

          // Same int mode plus reset pattern as above.
          if (a.ConfigName == EncryptedStrings.Get(10092))
          {
              isTcs = SettingService.Read<int>(EncryptedStrings.Get(10092));
              orderTypeTcs = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(10198) || a.ConfigName == EncryptedStrings.Get(10304) || a.ConfigName == EncryptedStrings.Get(10406))
          {
              chkTcsAccount = SettingService.Read<bool>(EncryptedStrings.Get(10198));
              tcsMoneyType = SettingService.Read<string>(EncryptedStrings.Get(10304));
              tcsRemark = SettingService.Read<string>(EncryptedStrings.Get(10406));
          }

          // The save-path setting is read as an int mode, not a string, here.
          if (a.ConfigName == EncryptedStrings.Get(10516))
          {
              isExportFileSavePath = SettingService.Read<int>(EncryptedStrings.Get(10516));
              orderTypeExportFileSavePath = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(10636) || a.ConfigName == EncryptedStrings.Get(10756) || a.ConfigName == EncryptedStrings.Get(10872))
          {
              chkExportFileSavePathAccount = SettingService.Read<bool>(EncryptedStrings.Get(10636));
              exportFileSavePathMoneyType = SettingService.Read<string>(EncryptedStrings.Get(10756));
              exportFileSavePathRemark = SettingService.Read<string>(EncryptedStrings.Get(10872));
          }

          // Same int mode plus reset pattern as above.
          if (a.ConfigName == EncryptedStrings.Get(10996))
          {
              isPromptFileCopied = SettingService.Read<int>(EncryptedStrings.Get(10996));
              orderTypePromptFileCopied = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(11108) || a.ConfigName == EncryptedStrings.Get(11220) || a.ConfigName == EncryptedStrings.Get(11328))
          {
              chkPromptFileCopiedAccount = SettingService.Read<bool>(EncryptedStrings.Get(11108));
              promptFileCopiedMoneyType = SettingService.Read<string>(EncryptedStrings.Get(11220));
              promptFileCopiedRemark = SettingService.Read<string>(EncryptedStrings.Get(11328));
          }

          // Same int mode plus reset pattern as above.
          if (a.ConfigName == EncryptedStrings.Get(11444))
          {
              isReceiveBankDone = SettingService.Read<int>(EncryptedStrings.Get(11444));
              orderTypeReceiveBankDone = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(11556) || a.ConfigName == EncryptedStrings.Get(11668) || a.ConfigName == EncryptedStrings.Get(11776))
          {
              chkReceiveBankDoneAccount = SettingService.Read<bool>(EncryptedStrings.Get(11556));
              receiveBankDoneMoneyType = SettingService.Read<string>(EncryptedStrings.Get(11668));
              receiveBankDoneRemark = SettingService.Read<string>(EncryptedStrings.Get(11776));
          }

          // Same int mode plus reset pattern as above.
          if (a.ConfigName == EncryptedStrings.Get(11892))
          {
              isMinBoard = SettingService.Read<int>(EncryptedStrings.Get(11892));
              orderTypeMinBoard = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(12012) || a.ConfigName == EncryptedStrings.Get(12132) || a.ConfigName == EncryptedStrings.Get(12248))
          {
              chkMinBoardAccount = SettingService.Read<bool>(EncryptedStrings.Get(12012));
              minBoardMoneyType = SettingService.Read<string>(EncryptedStrings.Get(12132));
              minBoardRemark = SettingService.Read<string>(EncryptedStrings.Get(12248));
          }

          // Same int mode plus reset pattern as above.
          if (a.ConfigName == EncryptedStrings.Get(12372))
          {
              isContinuation = SettingService.Read<int>(EncryptedStrings.Get(12372));
              orderTypeContinuation = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(12492) || a.ConfigName == EncryptedStrings.Get(12612) || a.ConfigName == EncryptedStrings.Get(12728))
          {
              chkContinuationAccount = SettingService.Read<bool>(EncryptedStrings.Get(12492));
              continuationMoneyType = SettingService.Read<string>(EncryptedStrings.Get(12612));
              continuationRemark = SettingService.Read<string>(EncryptedStrings.Get(12728));
          }

          // Same int mode plus reset pattern as above.
          if (a.ConfigName == EncryptedStrings.Get(12852))
          {
              isTradeTime = SettingService.Read<int>(EncryptedStrings.Get(12852));
              orderTypeTradeTime = 0;
          }
          else if (a.ConfigName == EncryptedStrings.Get(12962) || a.ConfigName == EncryptedStrings.Get(13072) || a.ConfigName == EncryptedStrings.Get(13178))
          {
              chkTradeTimeAccount = SettingService.Read<bool>(EncryptedStrings.Get(12962));
              tradeTimeMoneyType = SettingService.Read<string>(EncryptedStrings.Get(13072));
              tradeTimeRemark = SettingService.Read<string>(EncryptedStrings.Get(13178));
          }

          // Time group for the download end, paired with the download-begin group earlier in the
          // chain.
          if (a.ConfigName == EncryptedStrings.Get(13292))
          {
              downloadEndTime = SettingService.Read<DateTime>(EncryptedStrings.Get(13292));
          }
          else if (a.ConfigName == EncryptedStrings.Get(13386) || a.ConfigName == EncryptedStrings.Get(13488) || a.ConfigName == EncryptedStrings.Get(13586))
          {
              chkDownloadEndAccount = SettingService.Read<bool>(EncryptedStrings.Get(13386));
              downloadEndMoneyType = SettingService.Read<string>(EncryptedStrings.Get(13488));
              downloadEndRemark = SettingService.Read<string>(EncryptedStrings.Get(13586));
          }
          // This is the last group in the chain.
          if (a.ConfigName == EncryptedStrings.Get(13692))
          {
              // The last-export time is stored as a DateTime when its own key is named.
              lastExportTime = SettingService.Read<DateTime>(EncryptedStrings.Get(13692));
              return;
          }
          else if (a.ConfigName == EncryptedStrings.Get(13800) || a.ConfigName == EncryptedStrings.Get(13916) || a.ConfigName == EncryptedStrings.Get(14028))
          {
              // This group's flag, money type and remark refresh on any of its three keys, like
              // the groups above.
              chkLastExportAccount = SettingService.Read<bool>(EncryptedStrings.Get(13800));
              lastExportMoneyType = SettingService.Read<string>(EncryptedStrings.Get(13916));
              lastExportRemark = SettingService.Read<string>(EncryptedStrings.Get(14028));
          }
      }

        #endregion
    }
}
