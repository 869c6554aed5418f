/*
 * Runs two background timers. One polls the account fund and publishes enable_balance and
 * total_asset through the event aggregator. The other uploads the files of a configured folder
 * either every N minutes or at up to two fixed clock times. StartUpUpLoadTimer must run before any
 * upload tick, because it creates the upload timer and loads the folder, mode and times from user
 * config into the fields each tick reads. Upload ticks come once a minute and are serialized by a
 * lock. They share an in-memory map from file name to MD5, so unchanged files are not sent twice.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Security.Cryptography;
using System.IO;
using Bribebex.PTrade.Core.Quantization.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    public class QuantizationHttpPolling
    {
        /// <summary>
        /// One-shot timer that each callback re-arms, so fund queries never overlap and start 30 s
        /// after the previous one ends.
        /// </summary>
        Timer queryFundTimer;
        /// <summary>
        /// Its period is always 60 s; only the due time changes, either to align ticks with the
        /// start of a minute or to schedule a retry.
        /// </summary>
        Timer upLoadTimer;
        /// <summary>
        /// While true, ticks only wait for second 0 or 1 of a minute. It is set on each start and
        /// after a fixed-time pass that ran late.
        /// </summary>
        bool bReset = true;

        readonly object upLoadLock = new object();

        // 每个文件的MD5
        Dictionary<string, string> fileMD5 = new Dictionary<string, string>();

        //上传相关变量
        bool isWorking;
        /// <summary>
        /// StartUpUpLoadTimer fills these from config; if the config item is missing, they keep
        /// their earlier values.
        /// </summary>
        string filePath;
        string timeType;
        int intervalTime;
        DateTime fixedTime1;
        DateTime fixedTime2;
        bool fixedTimeChecked1;
        bool fixedTimeChecked2;
        /// <summary>
        /// Counts processed minutes since the last interval upload.
        /// </summary>
        int nCount;

        /// <summary>
        /// Kept so that fixed-time passes can write their trigger day back into the same config
        /// item.
        /// </summary>
        ConfigItem config;

        public QuantizationHttpPolling()
        {

        }

        public void StartUpTimer()
        {
            // Later calls return here, so only one fund timer is ever created.
            if (queryFundTimer != null)
                return;

            // Created disarmed and then started with due time 0, so the first query runs at once.
            queryFundTimer = new Timer(QuantizationFundTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            LoopTimer(0);
        }

        void LoopTimer(int dueTime = 30000)
        {
            queryFundTimer?.Change(dueTime, Timeout.Infinite);
        }

        /// <summary>
        /// 更新账户资金信息-QuantizationTradeFundMessage
        /// </summary>
        /// <param name="state"></param>
        void QuantizationFundTimerCallback(object state)
        {
            var apiResult = QuantizationStatic.GetApi().TemplateQueryAccountFund();
            // An error code or a null result publishes nothing, but the timer is still re-armed
            // below.
            if (apiResult.ErrorNo == 0)
            {
                if (apiResult.Result != null)
                {
                    // Only enable_balance and total_asset from the result are forwarded to
                    // subscribers.
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeFundMessage>>().Publish(
                         new QuantizationTradeFundMessage(apiResult.Result.enable_balance, apiResult.Result.total_asset));
                }

            }
            LoopTimer();
        }

        public void StartUpUpLoadTimer(int uploadType = 0)
        {
            // 0 does nothing: no config is read and an existing upload timer is left as it is.
            if (uploadType == 0)
            {
          
                return;
            }
            config = QuantizationStatic.UserConfig?.GetItem("ReserchStrategy/UpLoadSetting");

            if (config != null)
            {
                isWorking = config["IsWorking"].Value == "1"? true : false;
                filePath = config["FilePath"].Value;
                timeType = config["TimeType"].Value;
                // Convert.ToInt32 and Convert.ToDateTime throw on malformed values, which leaves
                // this method before any timer change.
                intervalTime = Convert.ToInt32(config["IntervalTime"].Value);
                fixedTime1 = Convert.ToDateTime(config["FixedTime1"].Value);
                fixedTime2 = Convert.ToDateTime(config["FixedTime2"].Value);
                fixedTimeChecked1 = config["FixedTime1"].GetAttribute("check") == "1" ? true : false;
                fixedTimeChecked2 = config["FixedTime2"].GetAttribute("check") == "1" ? true : false;
            }

            // Every type except 3 replaces the configured mode: 1 means interval uploads and 2
            // means fixed times. 3 keeps TimeType from config.
            if(uploadType != 3)
            {
                // 重载1直接更换类型
                timeType = uploadType.ToString();
            }

            // The count restarts here. With intervalTime 5, the fifth aligned tick uploads, about
            // four minutes after the first.
            nCount = 0;

            // Used only in the start log line.
            string msg = "";
            if (timeType == "1")
            {
                msg = "每隔" + intervalTime + "分钟上传一次";
            }
            else if (timeType == "2")
            {
                msg = "时间： ";
                if (fixedTimeChecked1)
                {
                    msg += config["FixedTime1"].Value + " ";
                }
                if (fixedTimeChecked2)
                {
                    msg += config["FixedTime2"].Value;
                }
                     
            }

            // Makes the next tick realign to a minute boundary before it counts or compares times.
            bReset = true;

            // Four cases: no timer and enabled creates and starts one; no timer and disabled does
            // nothing; an existing timer is stopped when disabled or restarted at once when
            // enabled.
            if (upLoadTimer == null)
            {
                if (isWorking)
                {
                    upLoadTimer = new Timer(UpLoadTimerTick, null, Timeout.Infinite, Timeout.Infinite);
                    LoopUpLoadTimer(0);
                    LogHelper.LogInfo("量化研究文件定时上传启动，" + msg, "量化研究");
                    return;
                }
            }
            else
            {
                if (!isWorking)
                {
                    
                    // An Infinite due time suspends the timer without disposing it, so a later
                    // call can restart it with due time 0.
                    LoopUpLoadTimer(Timeout.Infinite);
                    LogHelper.LogInfo("量化研究文件定时上传停止", "量化研究");
                    return;
                }
                LoopUpLoadTimer(0);
                LogHelper.LogInfo("量化研究文件定时上传启动，" + msg, "量化研究");
            }
        }

        /// <summary>
        /// 手动上传时，定时按钮增加1分钟
        /// </summary>
        public void FixedTimeAdd()
        {
            // For example, 09:30:00 becomes 09:31:00. The value is written into the config item
            // and announced, but no save is made here.
            fixedTime1 = fixedTime1.AddMinutes(1);
            (QuantizationStatic.UserConfig?.GetItem("ReserchStrategy/UpLoadSetting"))["FixedTime1"].Value = fixedTime1.ToString("HH:mm:ss");
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ResearchStrategyUpLoadMessage>>().Publish(
                   new ResearchStrategyUpLoadMessage(true));
        }

        /// <summary>
        ///  重载起始间
        /// </summary>
        /// <param name="dueTime"></param>
        void LoopUpLoadTimer(int dueTime = 60000)
        {
            // The period stays 60000 ms whatever the due time, so after a 1 s or 20 s delay, ticks
            // go on once a minute from that point.
            upLoadTimer?.Change(dueTime, 60000);
        }

        void UpLoadTimerTick(object state)
        {
            // A tick that arrives while the previous pass is still running is skipped.
            if (!Monitor.TryEnter(upLoadLock))
                return;
            try
            {
                QuantizationUpLoadTimerCallback(state);
            }
            finally
            {
                // In finally, so an exception from the callback cannot lock out later ticks.
                Monitor.Exit(upLoadLock);
            }
        }

        /// <summary>
        /// 定时上传
        /// </summary>
        /// <param name="state"></param>
        void QuantizationUpLoadTimerCallback(object state)
        {
            if (bReset)
            {
                // Re-arms for one second later until the clock reads second 0 or 1. For example, a
                // start at 10:15:37 ticks every second until 10:16:00, and the 60 s period then
                // keeps later ticks near second 0.
                if (DateTime.Now.Second > 1)
                {
                    LoopUpLoadTimer(1000);
                    return;
                }
                else
                {
                    bReset = false;
                }
            }


            int uploadType = 0;
            if (timeType == "1")
            {
                // 间隔
                nCount++;
                // Each processed tick is one minute. With intervalTime 5, ticks 1 to 4 return and
                // the fifth uploads and resets the count. uploadType stays 0 in this mode.
                if (nCount == intervalTime)
                {
                    nCount = 0;
                }
                else
                {
                    return;
                }

            }
            else
            {
                // 24小时制
                if (fixedTimeChecked1)
                {
                    // Only hour and minute are compared. Since ticks are a minute apart, a time
                    // matches about one tick a day. When both times fall in the same minute,
                    // FixedTime1 wins.
                    if (DateTime.Now.Hour == fixedTime1.Hour && DateTime.Now.Minute == fixedTime1.Minute)
                        uploadType = 1;
                }
               
                if (uploadType == 0 && fixedTimeChecked2)
                {
                    if (DateTime.Now.Hour == fixedTime2.Hour && DateTime.Now.Minute == fixedTime2.Minute)
                        uploadType = 2;

                }
                if (uploadType == 0)
                    return;
            }

            try
            {
                bool bSuccess = true;
                // Defaults used when the server call fails: 2 MB (2,097,152 bytes), today's date,
                // and no file count.
                int fileSizeLimit = 2;
                long size = fileSizeLimit * 1024L * 1024L;

                int uploadFileNum = 0;

                // 当前日期，如果上传成功，则把日期存入参数
                // 每日一小时一次的标志，则按此日期上传
                string datetime = DateTime.Now.ToString("yyyyMMdd");

                var apiResult = QuantizationStatic.GetApi().GetUpLoadStrategySetting();
                if (apiResult.ErrorNo == 0)
                {
                    if (apiResult.Result != null)
                    {
                        // Server values replace the defaults; for example, a limit of 5 gives
                        // 5,242,880 bytes.
                        fileSizeLimit = apiResult.Result.update_file_limit;
                        size = fileSizeLimit * 1024 * 1024;

                        // 获取的日期
                        datetime = apiResult.Result.datetime;

                        uploadFileNum = apiResult.Result.update_file_num_limit;
                    }
                }

                // 客户端自己的上传文件数量为10
                if (uploadFileNum <= 0)
                {
                    // 优先读取用户本地的设置
                    var customConfig = ((Global)IoC.Get<IGlobal>()).SystemConfig.GetItem("System/Quantization/UploadType/FileNumberLimit");
                    // A non-numeric local value makes int.Parse throw, and the outer catch reports
                    // it. With no local setting, the limit is 10.
                    if (customConfig != null)
                    {
                        uploadFileNum = int.Parse(customConfig.Value);
                    }
                    else
                    {
                        uploadFileNum = 10;
                    }
                   
                }
                string msg = "";
                string allMsg = "";

                // Only files directly in the folder are listed. A missing folder throws and is
                // reported by the catch below.
                DirectoryInfo directory = new DirectoryInfo(filePath);
                FileInfo[] fileInfos = directory.GetFiles();
                // All-or-nothing: with a limit of 10, eleven files means none is sent. This return
                // also skips the retry and realign steps.
                if (fileInfos.Length > uploadFileNum)
                {
                    msg = "文件数量超过限制，所有文件都不上传";
                    LogHelper.LogInfo(msg, "量化研究定时上传");
                    Notification.Info(msg);
                    return;
                }

                foreach (var fileInfo in fileInfos)
                {
                    
                    // Oversized files are reported and skipped without clearing bSuccess.
                    if (fileInfo.Length > size)
                    {
                        msg = string.Format("{0}文件大小超过限制{1}MB\r\n", fileInfo.Name, fileSizeLimit);
                        allMsg += msg;
                        continue;
                    }

                    // 根据MD5来判断，如果MD5一致，则不继续上传
                    string fileMD5Value = GetMD5(filePath + "\\" + fileInfo.Name);

                    // 存在相同文件才判断MD5
                    if (fileMD5.ContainsKey(fileInfo.Name))
                    {
                        // The map is keyed by file name only and lives in memory, so after a
                        // restart every file is uploaded once again.
                        if (fileMD5[fileInfo.Name] == fileMD5Value)
                        {
                            msg = string.Format("{0}文件不再重复上传\r\n", fileInfo.Name);
                            allMsg += msg;
                            continue;
                        }
                        else
                        {
                            // 先删除原来的记录
                            fileMD5.Remove(fileInfo.Name);
                        }
                    }

                    // 查队是否在记录中存在，不存在则添加
                    // 值更新的情况进行查找
                    var result = QuantizationStatic.GetApi().UpLoadSearchFile("strategy", filePath + "\\" + fileInfo.Name);

                    // On success the hash is stored unless hashing failed. An empty hash is never
                    // stored, so such a file is sent again on every pass.
                    if (result.ErrorNo == 0)
                    {
                        if (fileMD5Value != string.Empty)
                            fileMD5.Add(fileInfo.Name, fileMD5Value);

                        msg = string.Format("{0}文件上传成功\r\n", fileInfo.Name);
                        allMsg += msg;
                    }
                    else
                    {
                        // One failed file marks the whole pass for a retry, but files already sent
                        // keep their hashes and are skipped next time.
                        bSuccess = false;
                        msg = string.Format("{0}文件上传失败，{1}\r\n", fileInfo.Name, result.ErrorInfo);
                        allMsg += msg;
                    }

                }

                // Every file adds a line, so this stays empty only when the folder has no files.
                if (allMsg == "")
                {
                    allMsg = "没有文件需要上传";
                }

                // 成功才保存日期，并且只有是时间任务才更新时间日期
                if (config != null && uploadType != 0)
                {
                    // 记录上传时间
                    if (uploadType == 1)
                    {
                        // Fixed-time passes write the trigger day whether or not every file
                        // succeeded; interval passes record nothing.
                        config["FixedTime1"].SetAttribute("TriggerDay1", datetime);
                    }
                    else
                    {
                        config["FixedTime2"].SetAttribute("TriggerDay2", datetime);
                    }

                    QuantizationStatic.UserConfigSave();
                }

                // On failure, the next tick comes 20 s later. In fixed-time mode, a pass at
                // 10:16:00 that fails at 10:16:02 retries at 10:16:22, still inside the configured
                // minute. In interval mode, that tick only advances the count.
                if (bSuccess)
                {
                    // 上传成功则进行下次上传时间执行计算
                    if (uploadType != 0)
                    {
                        // A pass that ran past second 1 triggers an immediate realign, so later
                        // ticks return to the start of a minute.
                        if (DateTime.Now.Second > 1)
                        {
                            bReset = true;
                            LoopUpLoadTimer(0);
                        }
                    }
                }
                else
                {
                    // 上传失败则20秒钟进行再次上传
                    LoopUpLoadTimer(20000);
                }

                LogHelper.LogInfo(allMsg, "量化研究定时上传");
                Notification.Info(allMsg);

            }
            catch (Exception ex)
            {
                // Any exception in the pass is only logged and shown; the 60 s period keeps
                // running.
                LogHelper.LogInfo(ex.Message, "量化研究定时上传");
                Notification.Info(ex.Message);
            }
        }

        /// <summary>

        /// 获取文件MD5值

        /// </summary>

        /// <param name="fileName">文件绝对路径</param>

        /// <returns>MD5值</returns>

        public static string GetMD5(string fileName)

        {

            try

            {

                byte[] retVal;
                // FileShare.Read lets other readers keep the file open while it is hashed.
                using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (MD5 md5 = new MD5CryptoServiceProvider())
                {
                    retVal = md5.ComputeHash(file);
                }

                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                for (int i = 0; i < retVal.Length; i++)

                {

                    // Each of the 16 hash bytes becomes two uppercase hex digits, giving a
                    // 32-character string.
                    sb.Append(retVal[i].ToString("X2"));

                }

                return sb.ToString();

            }

            catch (Exception)
            {
                // On failure an empty string is returned, which never matches a real hash.
                return string.Empty;

            }

        }

    }
}
