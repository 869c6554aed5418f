/*
 * Runs two self-rescheduling System.Threading timers: one queries the account fund through the
 * quantization API and publishes the enable balance and total asset on the event aggregator, and
 * the other uploads the files of a configured research directory. StartUpUpLoadTimer must run
 * before uploads can happen, because it reads the "基本设置" section into the path, mode and schedule
 * fields that UpLoadFileLocked uses. The upload callback ticks every minute, first aligns itself
 * to the start of a minute, then either counts ticks up to the configured interval or waits for a
 * fixed or after-close clock time. Each file is hashed with MD5, and a name-to-hash map skips
 * files unchanged since their last successful upload; the outcome is logged and shown as a
 * notification.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.Core;
using Bribebex.PTrade.Quantization.Models;
using System.Security.Cryptography;
using System.Threading;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public class QuantizationHttpPolling
    {
        /// <summary>
        /// One-shot timer (period Infinite) that InternalPing re-arms itself, so a new query is
        /// scheduled only after the previous one has returned and pings never overlap.
        /// </summary>
        Timer internalPing;     //心跳包轮询用
        /// <summary>
        /// Its due time is set through ChangeUploadTimer, which always passes a 60-second period.
        /// </summary>
        Timer mUploadTimer;     //上传研究数据定时器

        bool mIsAutoUploadOpen = false;
        string mFilePath;
        string mUploadType;
        int mUpLoadIntervalTime;
        DateTime mFixedTime;
        DateTime mLoginOutTime;
        bool mSwitchFixedTime = false;
        bool mSwitchLoginOutTime = false;

        /// <summary>
        /// Upload ticks counted in interval mode; reset to 0 by each StartUpUpLoadTimer call and
        /// whenever it reaches mUpLoadIntervalTime.
        /// </summary>
        int mCount = 0;
        //缓存文件的名称和MD5码的映射
        Dictionary<string, string> mReseachDataMD5 = new Dictionary<string, string>();
        ConfigItem mUploadConfig = null;
        /// <summary>
        /// While true, the upload callback has not yet lined up with the first seconds of a minute;
        /// it is set by every StartUpUpLoadTimer call and after a scheduled upload that ended past
        /// second 1.
        /// </summary>
        bool UploadTempFlag = true;
        /// <summary>
        /// Monitor.TryEnter on this object drops a tick that fires while an upload is still running
        /// instead of queueing it behind it.
        /// </summary>
        readonly object mUploadLock = new object();

        public QuantizationHttpPolling()
        {
            UploadTempFlag = true;
            mReseachDataMD5 = new Dictionary<string, string>();
        }

        /// <summary>
        /// The ping timer is created only once, so later calls do nothing; StartUp(0) makes the
        /// first query run at once.
        /// </summary>
        public void StartUpTimer()
        {
            if (internalPing == null)
            {
                internalPing = new Timer(InternalPing, null, Timeout.Infinite, Timeout.Infinite);
                StartUp(0);
            }
        }

        private void StartUp(int time = 30000)
        {
            if (internalPing != null)
                internalPing.Change(time, Timeout.Infinite);
        }

        //心跳包轮询，获取资金信息
        private void InternalPing(object state)
        {
            // When ErrorNo is nonzero or Result is null nothing is published, but the next ping is
            // still scheduled 30 seconds later.
            QuantizationApiResult<TemplateAccountFundInfo> rv = QuantizationStatic.GetApi().TemplateQueryAccountFund();
            if (rv.ErrorNo == 0 && rv.Result != null)
            {
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeFundMessage>>().Publish(new QuantizationTradeFundMessage(rv.Result.enable_balance, rv.Result.total_asset));
            }

            StartUp();
        }

        //研究信息上传，加入定时器开始工作
        public void StartUpUpLoadTimer(int uploadType = 0)
        {
            // With the default argument 0 the method returns before reading the config or touching
            // the timer.
            if (uploadType == 0)
            {
                return;
            }

            // If the section is missing, the fields keep their earlier values; only the hour and
            // minute of the two parsed times are compared later.
            mUploadConfig = QuantizationStatic.UserConfig?.GetItem("基本设置");
            if(mUploadConfig != null)
            {
                mIsAutoUploadOpen = mUploadConfig["自动上传总开关"].Value == "是";
                mFilePath = mUploadConfig["研究成果文件路径"].Value;
                mUploadType = mUploadConfig["上传时间频率类型"].Value;
                mUpLoadIntervalTime = Convert.ToInt32(mUploadConfig["上传间隔时长(分钟)"].Value);
                mFixedTime = Convert.ToDateTime(mUploadConfig["指定上传时间"].Value);
                mLoginOutTime = Convert.ToDateTime(mUploadConfig["收盘后自动上传时间"].Value);
                mSwitchFixedTime = mUploadConfig["指定上传时间"].GetAttribute("AutoUpload") == "是";
                mSwitchLoginOutTime = mUploadConfig["收盘后自动上传时间"].GetAttribute("AutoUpload") == "是";
            }
            // Any value other than 3 replaces the mode read from the config with the number as
            // text; 3 keeps the configured mode.
            if (uploadType != 3)
            {
                mUploadType = uploadType.ToString();
            }
            mCount = 0;

            string log = "";
            // The log text is built only for modes "0" and "3"; other modes log an empty suffix.
            if (mUploadType == "0")
            {
                log = "按照上传时间轮询类型 上传时间间隔 ： " + mUpLoadIntervalTime + "分钟";
            }
            else if (mUploadType == "3")
            {
                log = "按照收盘时间类型 ";
                if (mSwitchFixedTime)
                {
                    log = log + mUploadConfig["指定上传时间"].Value + "上传";
                }
                if (mSwitchLoginOutTime)
                {
                    log += mUploadConfig["收盘后自动上传时间"].Value;
                }
            }

            UploadTempFlag = true;
            // A timer is created only while the auto-upload switch is on; an existing timer is
            // disabled with due time -1 (Timeout.Infinite) when the switch is off, or restarted at
            // once when it is on.
            if (mUploadTimer == null)
            {
                if (mIsAutoUploadOpen)
                {
                    mUploadTimer = new Timer(UpLoadFile, null, Timeout.Infinite, Timeout.Infinite);
                    ChangeUploadTimer(0);
                    LogHelper.LogInfo("开启自动上传文件定时器" + log, ConstAnnotation.QuantizationDataConvert);
                }
            }
            else
            {
                if (!mIsAutoUploadOpen)
                {
                    ChangeUploadTimer(-1);
                    LogHelper.LogInfo("关闭自动上传文件定时器", ConstAnnotation.QuantizationDataConvert);
                }
                else
                {
                    ChangeUploadTimer(0);
                    LogHelper.LogInfo("开启自动上传文件定时器" + log, ConstAnnotation.QuantizationDataConvert);
                }
            }
        }

        /// <summary>
        /// Moves the fixed upload time one minute later, e.g. 15:05 becomes 15:06, writes it back
        /// as HH:mm and publishes ResearchStrategyUpLoadMessage(true); the user config is not saved
        /// here.
        /// </summary>
        public void FixedTimeAdd()
        {
            mFixedTime = mFixedTime.AddMinutes(1);
            (QuantizationStatic.UserConfig?.GetItem("基本设置"))["指定上传时间"].Value = mFixedTime.ToString("HH:mm");
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ResearchStrategyUpLoadMessage>>().Publish(new ResearchStrategyUpLoadMessage(true));
        }

        /// <summary>
        /// Whatever due time is given, the period stays 60 seconds, so the callback repeats every
        /// minute afterwards; nothing happens before the timer exists.
        /// </summary>
        private void ChangeUploadTimer(int dueTime = 60000)
        {
            if (mUploadTimer != null)
                mUploadTimer.Change(dueTime, 60000);
        }

        private void UpLoadFile(object state)
        {
            if (!Monitor.TryEnter(mUploadLock))
                return;
            try { UpLoadFileLocked(); } finally { Monitor.Exit(mUploadLock); }
        }

        private void UpLoadFileLocked()
        {
            // A tick landing after second 1 retries every second until the clock reads second 0 or
            // 1, e.g. a start at 10:15:42 runs at 10:16:00; the 60-second period then keeps later
            // ticks near the start of each minute.
            if(UploadTempFlag)
            {
                if(DateTime.Now.Second > 1)
                {
                    ChangeUploadTimer(1000);
                    return;
                } 
                else
                {
                    UploadTempFlag = false;
                }
            }            
            int dataFlag = 0;
            // Interval mode uploads on every mUpLoadIntervalTime-th tick, e.g. 5 gives uploads on
            // ticks 5, 10, 15; with an interval of 0 or less the count never matches and nothing
            // is uploaded.
            if (mUploadType == "0")
            {
                mCount++;
                if (mCount == mUpLoadIntervalTime)
                {
                    mCount = 0;
                }
                else
                {
                    return;
                }
            }
            else
            {
                // The fixed time is checked first and sets dataFlag 1; the after-close time sets 2
                // only if the fixed time did not match; with neither matching the current hour and
                // minute the tick ends here.
                if(mSwitchFixedTime)
                {
                    if (DateTime.Now.Hour == mFixedTime.Hour)
                    {
                        if (DateTime.Now.Minute == mFixedTime.Minute)
                        {
                            dataFlag = 1;
                        }
                    }
                }
                if(dataFlag == 0 && mSwitchLoginOutTime)
                {
                    if (DateTime.Now.Hour == mLoginOutTime.Hour)
                    {
                        if (DateTime.Now.Minute == mLoginOutTime.Minute)
                        {
                            dataFlag = 2;
                        }
                    }
                }
                if (dataFlag == 0)
                {
                    return;
                }
            }
            
            try
            {
                bool uploadResult = true;
                int updateFileLimitSize = 2;
                long updateFileLimitSizeKB = updateFileLimitSize * 1024L * 1024L;
                int uploadFileLimitNum = 0;
                string pingLogDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm");

                QuantizationApiResult<UpLoadStrategySettingInfo> GetUpLoadStrategySetting = QuantizationStatic.GetApi().GetUpLoadStrategySetting();
                if (GetUpLoadStrategySetting.ErrorNo == 0 && GetUpLoadStrategySetting.Result != null)
                {
                    // Server settings replace the 2 MB default size, the local clock text and the
                    // file count limit.
                    updateFileLimitSize = GetUpLoadStrategySetting.Result.update_file_limit;
                    updateFileLimitSizeKB = updateFileLimitSize * 1024 * 1024; //转成Byte
                    pingLogDateTime = GetUpLoadStrategySetting.Result.datetime;
                    //上传目录文件个数
                    uploadFileLimitNum = GetUpLoadStrategySetting.Result.update_file_num_limit;
                }
                // Without a positive count from the server, the limit is parsed from the "其他" item
                // of the system config, or falls back to 10.
                if (uploadFileLimitNum <= 0)
                {
                    ConfigItem uploadNumConfig = ((Global)IoC.Get<IGlobal>()).SystemConfig.GetItem("其他");
                    if (uploadNumConfig != null)
                    {
                        uploadFileLimitNum = int.Parse(uploadNumConfig.Value);
                    }
                    else
                    {
                        uploadFileLimitNum = 10;
                    }
                }
                string strMsg = "";
                string strSub = "";
                //计算目录文件个数，超过规定的不上传
                DirectoryInfo di = new DirectoryInfo(mFilePath);
                FileInfo[] fileList = di.GetFiles();
                // Too many files cancels the whole round, not just the extra files, and leaves the
                // timer schedule unchanged.
                if (fileList.Length > uploadFileLimitNum)
                {
                    strSub = "上传文件目录文件个数超过限定值，请确认是否设置正确并清理文件目录";
                    LogHelper.LogInfo(strSub, ConstAnnotation.ResearchDataConvert);
                    Notification.Info(strSub);
                    return;
                }
                //文件上传
                foreach (FileInfo file in fileList)
                {
                    // The limit is in bytes: a limit of 2 gives 2,097,152 bytes, and larger files
                    // are reported and skipped.
                    if (file.Length > updateFileLimitSizeKB) //单位Byte
                    {
                        strSub = string.Format("{0} 文件上传失败：文件大小超过{1}M；", file.Name, updateFileLimitSize);
                        strMsg = strMsg + strSub;
                    }
                    else
                    {

                        string md52008 = GetMD5(mFilePath + "\\" + file.Name);
                        if (md52008 == null)
                        {
                            strSub = string.Format("{0} 文件上传失败：文件读取失败；", file.Name);
                            strMsg = strMsg + strSub;
                            continue;
                        }
                        // A file with the same name and hash as its last successful upload is
                        // skipped; a changed hash drops the old entry so the Add below cannot hit
                        // a duplicate key, and a failed upload then leaves no entry, so the file
                        // is tried again next round.
                        if (mReseachDataMD5.ContainsKey(file.Name))
                        {
                            
                            if (mReseachDataMD5[file.Name] == md52008)
                            {
                                strSub = string.Format("{0} 文件上传失败：和之前文件重复；", file.Name);
                                strMsg = strMsg + strSub;
                                continue;
                            }
                            else
                            {
                                mReseachDataMD5.Remove(file.Name);
                            }
                        }

                        //上传服务器
                        QuantizationApiResult uploadResult2008 = QuantizationStatic.GetApi().UpLoadSearchFile("2008", mFilePath + "\\" + file.Name);
                        // Only a successful upload records the hash; any failure marks the whole
                        // round as failed.
                        if (uploadResult2008.ErrorNo == 0)
                        {
                            mReseachDataMD5.Add(file.Name, md52008);
                            strSub = string.Format("{0} 文件上传成功；", file.Name);
                            strMsg = strMsg + strSub;
                        }
                        else
                        {
                            uploadResult = false;
                            strSub = string.Format("{0} 文件上传失败：{1}；", file.Name, uploadResult2008.ErrorInfo);
                            strMsg = strMsg + strSub;
                        }
                    }
                }
                // Every file adds text to strMsg, so it is empty only when the directory holds no
                // files.
                if (strMsg == "")
                {
                    strMsg = "自动注册任务和用户管理 无研究成果文件 跳过 ！";
                }
                // In the clock-time modes the server time is stored as PingLogDateTime on
                // whichever item triggered the upload, and the user config is saved.
                if (mUploadConfig != null)
                {
                    if (dataFlag != 0)
                    {
                        if (dataFlag == 1)
                        {
                            mUploadConfig["指定上传时间"].SetAttribute("PingLogDateTime", pingLogDateTime);
                        }
                        else
                        {
                            mUploadConfig["收盘后自动上传时间"].SetAttribute("PingLogDateTime", pingLogDateTime);
                        }
                        QuantizationStatic.UserConfigSave();
                    }
                }
                // After a fully successful scheduled upload that ended past second 1, the flag and
                // an immediate tick realign the timer to the start of a minute; any failed file
                // instead moves the next tick 20 seconds ahead, after which the 60-second period
                // resumes from that point.
                if(uploadResult)
                {
                    if(dataFlag != 0)
                    {
                        if(DateTime.Now.Second > 1)
                        {
                            UploadTempFlag = true;
                            ChangeUploadTimer(0);
                        }                        
                    }
                }                
                else
                    ChangeUploadTimer(20000);

                LogHelper.LogInfo(strMsg, ConstAnnotation.ResearchDataConvert);
                Notification.Info(strMsg);
            }
            catch (Exception e)
            {
                LogHelper.LogInfo(e.Message, ConstAnnotation.ResearchDataConvert);
                Notification.Info(e.Message);
            }
        }

        /// <summary>
        /// Returns the MD5 of the file as 32 lowercase hex characters. If the file cannot be read,
        /// null is returned instead.
        /// </summary>
        public static string GetMD5(string fileName)
        {
            try
            {
                byte[] retVal;
                // FileShare.Read makes the open fail while another handle has the file open for
                // writing; the exception is caught and null is returned, which the upload reports
                // as a read failure.
                using (FileStream file = new FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read))
                using (System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
                {
                    retVal = md5.ComputeHash(file);
                }

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
