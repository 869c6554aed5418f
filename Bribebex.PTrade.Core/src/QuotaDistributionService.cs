/*
 * Reads a quota distribution configuration, held as an XML file under Config that may be
 * AES-encrypted and may be refreshed from an FTP server, and picks the fund account and the trader
 * whose MAC matches a local network interface. The chosen account, trader, environment and FTP
 * settings are kept in static properties that every other member reads. CheckAccount must run
 * first: it loads the local file, lets UpdateQuotaDistributionFile replace it with the FTP copy,
 * and sets EnableQuotaDistribution only when both an account and a trader are found. The quota,
 * rate and fare lookups return null or 0 while that flag is false, whereas the export and
 * entrust-list methods read AccountInfo, TraderInfo and FtpInfo without checking it. Income
 * reports are written as encrypted XML per date and trader, and both those reports and the daily
 * entrust-number lists are exchanged as files under FtpInfo.Path.
 */
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Xml;
using Bribebex.Core;
using Bribebex.License;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 额度分配服务
    /// </summary>
    public class QuotaDistributionService
    {
        /// <summary>
        /// 账户信息
        /// </summary>
        public static QuotaDistributionAccountInfo AccountInfo { get; set; }

        /// <summary>
        /// 交易员信息
        /// </summary>
        public static QuotaDistributionTraderInfo TraderInfo { get; set; }

        /// <summary>
        /// 环境信息
        /// </summary>
        public static QuotaDistributionEnvironment Environment { get; set; }

        /// <summary>
        /// FTP信息
        /// </summary>
        public static QuotaDistributionFtpInfo FtpInfo { get; set; }

        /// <summary>
        /// 是否启用额度分配
        /// </summary>
        public static bool EnableQuotaDistribution { get; private set; }

        /// <summary>
        /// 启用Ftp
        /// </summary>
        public static bool EnableFtp { get { return FtpInfo != null && !string.IsNullOrEmpty(FtpInfo.Server); } }

        /// <summary>
        /// 可用菜单配置
        /// </summary>
        public static string[] EnableMenuIds { get; } = new string[] { "50005" };

        /// <summary>
        /// 可用设置配置
        /// </summary>
        public static string[] EnableSettingName { get; } = new string[] { "参数设置", "交易设置" };

        /// <summary>
        /// 检测账号
        /// </summary>
        /// <param name="fundAccount">资金账号</param>
        /// <param name="accountPassword">账号密码</param>
        /// <param name="traderPassword">交易员密码</param>
        /// <returns></returns>
        public static bool CheckAccount(string fundAccount, out string accountPassword, out string traderPassword)
        {
            // The flag and both out values are cleared first, so every early false return leaves
            // quota distribution disabled and hands back empty passwords.
            EnableQuotaDistribution = false;
            accountPassword = string.Empty;
            traderPassword = string.Empty;
            // The relative path resolves against the process working directory. Without the local
            // file no FTP refresh is attempted, because the FTP settings come from that file.
            if (!File.Exists("Config\\quota_distribution_file.xml"))
            {
                return false;
            }

            // 加载额度分配文件
            var fileInfo = LoadQuotaDistributionFile();
            // LoadQuotaDistributionFile returns null on any read, decrypt or parse failure, and
            // that is treated the same as a missing file.
            if (fileInfo == null)
            {
                return false;
            }

            // 检查是否是最新文件
            fileInfo = UpdateQuotaDistributionFile(fileInfo);

            // 判断资金账号是否在额度分配账号列表中
            var account = fileInfo.AccountInfos.FirstOrDefault(a => a.FundAccount == fundAccount);
            // The FTP refresh has already run at this point, so the account is looked up in the
            // downloaded copy when that succeeded and in the local one otherwise. The fund-account
            // match is exact, and the first entry wins if there are duplicates.
            if (account == null)
            {
                return false;
            }

            // The account, environment and FTP settings are stored before the trader check, so
            // they stay set even when this method then returns false with EnableQuotaDistribution
            // still false.
            AccountInfo = account;
            Environment = fileInfo.Environment;
            FtpInfo = fileInfo.FtpInfo;

            List<string> macs = AppEnvironment.GetMacByNetworkInterface();

            // 判断交易员是否在额度分配账户的交易员列表中
            var traders = account.Traders;
            // A trader matches when its configured Mac, with hyphens removed, equals one of the
            // addresses GetMacByNetworkInterface returns for this machine. For example,
            // 00-1A-2B-3C-4D-5E is compared as 001A2B3C4D5E. List.Contains compares
            // case-sensitively, and the first matching trader in file order is taken.
            var trader = traders.FirstOrDefault(t => macs.Contains(t.Mac.Replace("-", "")));
            if (trader == null)
            {
                return false;
            }

            // Reaching this point means both the account and the trader matched. Only here are the
            // passwords handed back and the flag raised, which switches on the lookups below.
            accountPassword = account.Password;
            traderPassword = trader.Password;
            EnableQuotaDistribution = true;
            TraderInfo = trader;

            return true;
        }

        /// <summary>
        /// 重新加载额度分配文件
        /// </summary>
        /// <returns></returns>
        public static string ReloadQuotaDistributionFile()
        {
            // Only the local file is reread here, with no FTP refresh. AccountInfo and TraderInfo
            // are dereferenced below, so CheckAccount must already have set them. An empty return
            // string means success, and any other string is the message to show.
            var fileInfo = LoadQuotaDistributionFile();
            if (fileInfo == null)
            {
                return "文件不存在或格式错误！";
            }

            // The reloaded entry must keep the fund account and password currently held. Otherwise
            // the current state is left untouched and a message is returned.
            var account = fileInfo.AccountInfos.FirstOrDefault(a => a.FundAccount == AccountInfo.FundAccount);
            if (account == null || account.Password != AccountInfo.Password)
            {
                return "无此账号信息或账号密码不匹配！";
            }

            List<string> macs = AppEnvironment.GetMacByNetworkInterface();

            // The trader is matched by MAC exactly as in CheckAccount, and its password must equal
            // the current trader's password.
            var trader = account.Traders.FirstOrDefault(t => macs.Contains(t.Mac.Replace("-", "")));
            if (trader == null || trader.Password != TraderInfo.Password)
            {
                return "无此交易员信息或交易员密码不匹配！";
            }

            // State is replaced only after both checks pass. FtpInfo is not touched here, so it
            // keeps the settings stored by CheckAccount.
            Environment = fileInfo.Environment;
            AccountInfo = account;
            TraderInfo = trader;

            return string.Empty;
        }

        /// <summary>
        /// 获取交易员密码
        /// </summary>
        /// <returns></returns>
        public static string GetTraderPassword()
        {
            // Null is returned while quota distribution is disabled, which callers can tell apart
            // from any configured password, including an empty one.
            if (EnableQuotaDistribution)
            {
                return TraderInfo.Password;
            }

            return null;
        }

        /// <summary>
        /// 获取交易员额度
        /// </summary>
        /// <returns></returns>
        public static List<QuotaDistributionQuotaInfo> GetTraderQuotaInfos()
        {
            // Null is returned while disabled; otherwise the result is whatever
            // TraderInfo.QuotaInfos holds for the matched trader.
            if (EnableQuotaDistribution)
            {
                return TraderInfo.QuotaInfos;
            }

            return null;
        }

        /// <summary>
        /// 获取当日额度
        /// </summary>
        /// <param name="stockCode">股票代码</param>
        /// <returns></returns>
        public static int GetHodiernalQuota(string stockCode, string exchangeType)
        {
            if (EnableQuotaDistribution)
            {
                // The lookup uses the pair of stock code and exchange type, with exact string
                // matches. A result of 0 comes back when disabled, when no entry matches, or when
                // the configured quota is 0.
                var quotaInfo = TraderInfo.QuotaInfos.FirstOrDefault(i => i.StockCode == stockCode && i.ExchangeType == exchangeType);
                if (quotaInfo != null)
                {
                    return quotaInfo.HodiernalQuota;
                }
            }

            return 0;
        }

        /// <summary>
        /// 获取买入开仓系数
        /// </summary>
        /// <param name="stockCode">股票代码</param>
        /// <param name="exchangeType">交易类型</param>
        /// <returns></returns>
        public static double GetBuyOpenRate(string stockCode, string exchangeType)
        {
            if (EnableQuotaDistribution)
            {
                // This is the same exact code-and-exchange lookup as GetHodiernalQuota. It yields
                // 0 when disabled or when no entry matches.
                var quotaInfo = TraderInfo.QuotaInfos.FirstOrDefault(i => i.StockCode == stockCode && i.ExchangeType == exchangeType);
                if (quotaInfo != null)
                {
                    return quotaInfo.BuyOpenRate;
                }
            }

            return 0;
        }

        /// <summary>
        /// 计算手续费
        /// </summary>
        /// <param name="stockType"></param>
        /// <param name="exchangeType"></param>
        /// <param name="entrustBS"></param>
        /// <param name="balance"></param>
        /// <returns></returns>
        public static double CalculateFare(string stockType, string exchangeType, char entrustBS, double balance)
        {
            // The fare is the sum, over every matching fee rule, of max(balance × FareRate,
            // MinimumFare). It stays 0 while disabled or when no rule matches, and the result is
            // not rounded.
            double fare = 0.00;
            if (EnableQuotaDistribution)
            {
                // 取得当前股票类型的费率信息
                var fareInfos = AccountInfo.FareInfos.Where(f => f.StockType == stockType);
                // 如果股票类型不存在对应费率，则使用通用费率
                if (fareInfos.Count() == 0)
                {
                    // Rules with StockType "0" serve as the fallback only when the stock type has
                    // no rule of its own; they are not added on top of specific rules.
                    fareInfos = AccountInfo.FareInfos.Where(f => f.StockType == "0");
                }

                // 取得当前股票市场类型和交易方向的费率信息
                fareInfos = fareInfos.Where(i => (i.ExchangeType == "0" || i.ExchangeType == exchangeType) && (i.EntrustBS == '0' || i.EntrustBS == entrustBS));
                // Within the chosen set, ExchangeType "0" and EntrustBS '0' act as wildcards, so
                // several rules can match and each adds its own amount. Example: a balance of
                // 100000 with rules 0.0003/minimum 5 and 0.001/minimum 0 gives max(30,5) +
                // max(100,0) = 130.
                foreach (var fareInfo in fareInfos)
                {
                    // 计算手续费
                    fare += Math.Max(balance * fareInfo.FareRate, fareInfo.MinimumFare);
                }
            }
            return fare;
        }

        /// <summary>
        /// 导出收益信息
        /// </summary>
        /// <param name="incomeInfos"></param>
        public static void ExportIncomeInfos(List<DayTradeIncomeInfo> incomeInfos, string date, bool upLoad = true)
        {
            // The method builds one IncomeInfo element per entry under a single Income root. Each
            // element is tagged with the date argument and the current account and trader, and
            // gets one nested DetailInfo element per detail record.
            XmlDocument xmlDocument = new XmlDocument();
            XmlNode xmlNode = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", "");
            xmlDocument.AppendChild(xmlNode);

            // 创建XmlComment
            var xmlComment = xmlDocument.CreateComment(string.Format("DateTime:{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            // This comment records the local write time, which is separate from the TradeDate
            // attribute taken from the date parameter.
            xmlDocument.AppendChild(xmlComment);

            XmlNode xmlNodeIncome = xmlDocument.CreateElement("Income");
            xmlDocument.AppendChild(xmlNodeIncome);

            // AccountInfo and TraderInfo are read without checking EnableQuotaDistribution, so
            // CheckAccount must have matched an account and a trader before any export.
            string fundAccount = AccountInfo.FundAccount;
            string traderNo = TraderInfo.TradeNo;
            string traderName = TraderInfo.Name;
            // 遍历收益信息写入
            foreach (var info in incomeInfos)
            {
                XmlElement xmlElement = xmlDocument.CreateElement("IncomeInfo");
                xmlElement.SetAttribute("TradeDate", date);
                xmlElement.SetAttribute("FundAccount", fundAccount);
                xmlElement.SetAttribute("TraderNo", traderNo);
                xmlElement.SetAttribute("TraderName", traderName);

                xmlElement.SetAttribute("StockCode", info.StockCode);
                xmlElement.SetAttribute("ExchangeType", info.ExchangeType);
                xmlElement.SetAttribute("StockName", info.StockName);
                // Numeric values are written with ToString() in the current culture, so the
                // decimal separator in the file follows the machine's regional settings.
                xmlElement.SetAttribute("LastPrice", info.LastPrice.ToString());

                xmlElement.SetAttribute("BuyAmount", info.BuyAmount.ToString());
                xmlElement.SetAttribute("SellAmount", info.SellAmount.ToString());
                xmlElement.SetAttribute("PositionAmount", info.PositionAmount.ToString());
                xmlElement.SetAttribute("HodiernalQuota", info.HodiernalQuota.ToString());

                xmlElement.SetAttribute("BuyBalance", info.BuyBalance.ToString());
                xmlElement.SetAttribute("SellBalance", info.SellBalance.ToString());
                xmlElement.SetAttribute("BusinessBalance", info.BusinessBalance.ToString());

                xmlElement.SetAttribute("BuyFare", info.BuyFare.ToString());
                xmlElement.SetAttribute("SellFare", info.SellFare.ToString());
                xmlElement.SetAttribute("BusinessFare", info.BusinessFare.ToString());

                xmlElement.SetAttribute("PositionBalance", info.PositionBalance.ToString());
                xmlElement.SetAttribute("PositionFare", info.PositionFare.ToString());
                xmlElement.SetAttribute("PositionPrice", info.PositionPrice.ToString());

                xmlElement.SetAttribute("PositionMarketValue", info.PositionMarketValue.ToString());
                xmlElement.SetAttribute("PositionMarketFare", info.PositionMarketFare.ToString());
                xmlElement.SetAttribute("PositionIncome", info.PositionIncome.ToString());

                xmlElement.SetAttribute("HodiernalIncome", info.HodiernalIncome.ToString());

                xmlElement.SetAttribute("MarketValue", info.MarketValue.ToString());
                xmlElement.SetAttribute("Income", info.Income.ToString());

                // Details are appended to their own IncomeInfo element, so each report keeps the
                // per-stock summary and its order-level breakdown together.
                foreach (var detail in info.DetailInfos)
                {
                    XmlElement xmlElementDetail = xmlDocument.CreateElement("DetailInfo");
                    xmlElementDetail.SetAttribute("EntrustNo", detail.EntrustNo.ToString());
                    xmlElementDetail.SetAttribute("BusinessId", detail.BusinessId.ToString());
                    xmlElementDetail.SetAttribute("LastPrice", detail.LastPrice.ToString());
                    xmlElementDetail.SetAttribute("EntrustBS", detail.EntrustBS.ToString());

                    xmlElementDetail.SetAttribute("OpenAmount", detail.OpenAmount.ToString());
                    xmlElementDetail.SetAttribute("OpenPrice", detail.OpenPrice.ToString());
                    xmlElementDetail.SetAttribute("OpenBalance", detail.OpenBalance.ToString());
                    xmlElementDetail.SetAttribute("OpenFare", detail.OpenFare.ToString());

                    xmlElementDetail.SetAttribute("SubtractAmount", detail.SubtractAmount.ToString());
                    xmlElementDetail.SetAttribute("SubtractBalance", detail.SubtractBalance.ToString());
                    xmlElementDetail.SetAttribute("SubtractPrice", detail.SubtractPrice.ToString());
                    xmlElementDetail.SetAttribute("SubtractFare", detail.SubtractFare.ToString());
                    xmlElementDetail.SetAttribute("SubtractGrossIncome", detail.SubtractGrossIncome.ToString());
                    xmlElementDetail.SetAttribute("SubtractIncome", detail.SubtractIncome.ToString());

                    xmlElementDetail.SetAttribute("PositionAmount", detail.PositionAmount.ToString());
                    xmlElementDetail.SetAttribute("PositionBalance", detail.PositionBalance.ToString());
                    xmlElementDetail.SetAttribute("PositionPrice", detail.PositionPrice.ToString());
                    xmlElementDetail.SetAttribute("PositionFare", detail.PositionFare.ToString());
                    xmlElementDetail.SetAttribute("PositionGrossIncome", detail.PositionGrossIncome.ToString());
                    xmlElementDetail.SetAttribute("PositionMarketValue", detail.PositionMarketValue.ToString());
                    xmlElementDetail.SetAttribute("PositionMarketFare", detail.PositionMarketFare.ToString());
                    xmlElementDetail.SetAttribute("PositionIncome", detail.PositionIncome.ToString());

                    xmlElementDetail.SetAttribute("Fare", detail.Fare.ToString());
                    xmlElementDetail.SetAttribute("Income", detail.Income.ToString());

                    xmlElement.AppendChild(xmlElementDetail);
                }

                xmlNodeIncome.AppendChild(xmlElement);
            }

            // 整个文件加密.
            xmlDocument = LicenseHelper.AESEncryptSystemConfig(xmlDocument);

            // The encrypted document is what gets saved and uploaded. Files land under Data\<fund
            // account>\QuotaDistributionIncomeFiles as <date>-<traderNo>.xml, so a second export
            // for the same date and trader replaces the first.
            string path = String.Format("Data\\{0}\\QuotaDistributionIncomeFiles", fundAccount);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string fileName = string.Format("{0}-{1}.xml", date, traderNo);
            path = string.Format("{0}\\{1}", path, fileName);
            FileInfo fileInfo = new FileInfo(path);
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }
            // XmlDocument.Save overwrites any existing file at this path.
            xmlDocument.Save(path);

            // 上传收益文件至FTP
            if (upLoad && EnableFtp)
            {
                // Upload failures are logged and swallowed, so the saved local copy remains even
                // when the FTP transfer fails.
                try
                {
                    // The remote file uses the same name as the local one and goes directly under
                    // FtpInfo.Path. Its bytes come from the encrypted document's OuterXml, encoded
                    // with Encoding.Default.
                    string ftpPath = string.Format("{0}/{1}", FtpInfo.Path, fileName);
                    byte[] bytes = Encoding.Default.GetBytes(xmlDocument.OuterXml);
                    FtpHelper.Upload(FtpInfo.Server, FtpInfo.Id, FtpInfo.Pwd, ftpPath, bytes);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, "UploadQuotaDistributionIncomeFile");
                }
            }
        }

        /// <summary>
        /// 保存委托编号列表
        /// </summary>
        /// <param name="entrustNoList"></param>
        public static void SaveEntrustNoList(List<string> entrustNoList)
        {
            // The list is wrapped with today's yyyyMMdd date, so a reader can reject a file left
            // over from another day. Any failure, including a NullReferenceException from unset
            // FtpInfo or TraderInfo, is logged and ignored.
            try
            {
                string date = DateTime.Now.ToString("yyyyMMdd");
                DataHelperJson<List<string>> jsonData = new DataHelperJson<List<string>>()
                {
                    Date = date,
                    Data = entrustNoList
                };
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(jsonData);
                byte[] bytes = Encoding.Default.GetBytes(json);

                // There is one JSON file per trader per day, at
                // <Path>/data/<traderNo>/entrust/<yyyyMMdd>.json. LoadEntrustNoList and
                // LoadTraderEntrustNoList read this same layout.
                string ftpPath = string.Format("{0}/data/{1}/entrust/{2}.json", FtpInfo.Path, TraderInfo.TradeNo, date);
                FtpHelper.Upload(FtpInfo.Server, FtpInfo.Id, FtpInfo.Pwd, ftpPath, bytes);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, "UploadQuotaDistributionEntrustFile");
            }
        }

        /// <summary>
        /// 加载委托编号列表
        /// </summary>
        public static List<string> LoadEntrustNoList()
        {
            // This reads back the file SaveEntrustNoList writes for the current trader and today's
            // date. The Date field inside the JSON must also equal today; otherwise an empty list
            // is returned.
            try
            {
                string date = DateTime.Now.ToString("yyyyMMdd");
                string ftpPath = string.Format("{0}/data/{1}/entrust/{2}.json", FtpInfo.Path, TraderInfo.TradeNo, date);
                var fileStr = FtpHelper.GetFileStr(FtpInfo.Server, FtpInfo.Id, FtpInfo.Pwd, ftpPath);
                var jsonData = Newtonsoft.Json.JsonConvert.DeserializeObject<DataHelperJson<List<string>>>(fileStr);
                if (jsonData.Date == date)
                {
                    return jsonData.Data;
                }
            }
            catch (Exception ex)
            {
                // A missing file, a network error and bad JSON all end up here and yield an empty
                // list. These are logged as info messages, not as exceptions.
                UcfContext.LogInfo(ex.Message, "DownloadQuotaDistributionEntrustFile");
            }

            return new List<string>();
        }

        /// <summary>
        /// 加载交易员委托编号列表
        /// </summary>
        /// <returns></returns>
        public static Dictionary<QuotaDistributionTraderInfo, List<string>> LoadTraderEntrustNoList()
        {
            // The result holds one entry per trader of the current account, keyed by the trader
            // object. Each value is that trader's entrust numbers for today, or an empty list when
            // the file can't be read or carries another date.
            Dictionary<QuotaDistributionTraderInfo, List<string>> dict = new Dictionary<QuotaDistributionTraderInfo, List<string>>();
            // Without an account or a configured FTP server, an empty dictionary is returned
            // rather than null.
            if (AccountInfo == null || !EnableFtp)
            {
                return dict;
            }

            foreach (var trader in AccountInfo.Traders)
            {
                List<string> entrustNoList = new List<string>();
                try
                {
                    // The date is taken inside the loop, so every trader's file path and date
                    // check use the moment that trader is processed.
                    string date = DateTime.Now.ToString("yyyyMMdd");
                    string ftpPath = string.Format("{0}/data/{1}/entrust/{2}.json", FtpInfo.Path, trader.TradeNo, date);
                    var fileStr = FtpHelper.GetFileStr(FtpInfo.Server, FtpInfo.Id, FtpInfo.Pwd, ftpPath);
                    var jsonData = Newtonsoft.Json.JsonConvert.DeserializeObject<DataHelperJson<List<string>>>(fileStr);
                    if (jsonData.Date == date)
                    {
                        entrustNoList = jsonData.Data;
                    }
                }
                catch (Exception ex)
                {
                    UcfContext.LogInfo(ex.Message, "DownloadQuotaDistributionEntrustFile");
                }

                dict.Add(trader, entrustNoList);
            }

            return dict;
        }

        /// <summary>
        /// 加载额度分配文件
        /// </summary>
        private static QuotaDistributionFileInfo LoadQuotaDistributionFile()
        {
            try
            {
                var fileInfo = new QuotaDistributionFileInfo();
                TORREBEX.Tools.HSXmlReader xmlReader = new TORREBEX.Tools.HSXmlReader();
                var doc = new XmlDocument();
                doc.Load("Config\\quota_distribution_file.xml");
                // A root element named EncryptedData marks an encrypted file, which is decrypted
                // first; any other root is parsed as plain XML.
                if (doc.DocumentElement.Name == "EncryptedData")
                {
                    doc = LicenseHelper.AESDecryptSystemConfig(doc);
                }
                // GetQuotaDistributionFileInfo returns null on bad content, and that null passes
                // straight through. Other exceptions, such as a missing file or a decryption
                // error, are logged and also turned into null.
                return GetQuotaDistributionFileInfo(doc);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, "加载额度分配文件");
                return null;
            }
        }

        /// <summary>
        /// 更新额度分配文件
        /// </summary>
        /// <param name="fileInfo"></param>
        private static QuotaDistributionFileInfo UpdateQuotaDistributionFile(QuotaDistributionFileInfo fileInfo)
        {
            var ftpInfo = fileInfo.FtpInfo;
            // A null or empty Server in the local data disables the refresh and keeps the local
            // data.
            if (string.IsNullOrEmpty(ftpInfo.Server))
            {
                return fileInfo;
            }

            try
            {
                // The remote copy sits at <Path>/config/quota_distribution_file.xml and, like the
                // local file, may be plain or encrypted.
                string path = string.Format("{0}/config/quota_distribution_file.xml", ftpInfo.Path);
                var xmlStr = FtpHelper.GetFileStr(ftpInfo.Server, ftpInfo.Id, ftpInfo.Pwd, path);
                var doc = new XmlDocument();
                doc.LoadXml(xmlStr);
                if (doc.DocumentElement.Name == "EncryptedData")
                {
                    doc = LicenseHelper.AESDecryptSystemConfig(doc);
                }

                var tempInfo = GetQuotaDistributionFileInfo(doc);
                // Only a copy that parses fully replaces the in-memory data. It is then saved
                // locally, always in encrypted form, so the next CheckAccount loads it from disk
                // even when FTP is unreachable.
                if (tempInfo != null)
                {
                    fileInfo = tempInfo;

                    doc = LicenseHelper.AESEncryptSystemConfig(doc);
                    doc.Save("Config\\quota_distribution_file.xml");
                }
            }
            catch (Exception ex)
            {
                // Download, decrypt and XML errors leave the local data in use and are logged as
                // info messages.
                UcfContext.LogInfo(ex.Message, "UpdateQuotaDistributionFile");
            }

            return fileInfo;
        }

        /// <summary>
        /// 获取额度分配文件信息
        /// </summary>
        /// <param name="doc"></param>
        private static QuotaDistributionFileInfo GetQuotaDistributionFileInfo(XmlDocument doc)
        {
            try
            {
                TORREBEX.Tools.HSXmlReader xmlReader = new TORREBEX.Tools.HSXmlReader() { Document = doc };
                var fileInfo = new QuotaDistributionFileInfo();

                // 环境
                var envNode = xmlReader.GetXmlNode("QuotaDistribution/Environment", 0);
                // The attribute indexer returns null for an absent attribute, so .Value then
                // throws and the catch returns null. Every Environment attribute is therefore
                // mandatory.
                fileInfo.Environment.RealIp = envNode.Attributes["RealIp"].Value;
                fileInfo.Environment.LocalIp = envNode.Attributes["LocalIp"].Value;
                fileInfo.Environment.Mac = envNode.Attributes["Mac"].Value;
                fileInfo.Environment.Cpu = envNode.Attributes["Cpu"].Value;
                fileInfo.Environment.Disk = envNode.Attributes["Disk"].Value;
                fileInfo.Environment.DiskPartitionInfo = envNode.Attributes["DiskPartitionInfo"].Value;
                fileInfo.Environment.DiskVolumeSerialNumber = envNode.Attributes["DiskVolumeSerialNumber"].Value;
                fileInfo.Environment.HostName = envNode.Attributes["HostName"].Value;
                fileInfo.Environment.OSVersion = envNode.Attributes["OSVersion"].Value;

                // Ftp
                var ftpNode = xmlReader.GetXmlNode("QuotaDistribution/Ftp", 0);
                // Without an Ftp node, the FtpInfo fields are left as the constructor sets them.
                // EnableFtp and UpdateQuotaDistributionFile treat a null or empty Server as no
                // FTP.
                if (ftpNode != null)
                {
                    fileInfo.FtpInfo.Server = ftpNode.Attributes["Server"].Value;
                    fileInfo.FtpInfo.Path = ftpNode.Attributes["Path"].Value;
                    fileInfo.FtpInfo.Id = ftpNode.Attributes["Id"].Value;
                    fileInfo.FtpInfo.Pwd = ftpNode.Attributes["Pwd"].Value;
                }
                UcfContext.LogDebug(string.Format("FTP信息，Server：{0}", fileInfo.FtpInfo.Server));

                // 账户信息
                var accountInfosNode = xmlReader.GetXmlNode("QuotaDistribution/AccountInfos", 0);
                // 遍历账户
                foreach (XmlNode accountNode in accountInfosNode.ChildNodes)
                {
                    // Every child of AccountInfos is treated as an account whatever its name, and
                    // FundAccount and Password are mandatory. Within an account, only children
                    // named FareInfos and Traders are read; others are skipped.
                    QuotaDistributionAccountInfo accountInfo = new QuotaDistributionAccountInfo()
                    {
                        FundAccount = accountNode.Attributes["FundAccount"].Value,
                        Password = accountNode.Attributes["Password"].Value,
                    };
                    foreach (XmlNode accountInfoNode in accountNode.ChildNodes)
                    {
                        // 费率信息
                        if (accountInfoNode.Name == "FareInfos")
                        {
                            // 遍历费率
                            foreach (XmlNode fareNode in accountInfoNode.ChildNodes)
                            {
                                // FareType and EntrustBS must be exactly one character, because
                                // char.Parse throws otherwise. FareRate and MinimumFare use
                                // double.Parse in the current culture. The values "0" and '0' are
                                // the wildcards that CalculateFare looks for.
                                QuotaDistributionFareInfo fareInfo = new QuotaDistributionFareInfo()
                                {
                                    StockType = fareNode.Attributes["StockType"].Value,
                                    FareType = char.Parse(fareNode.Attributes["FareType"].Value),
                                    ExchangeType = fareNode.Attributes["ExchangeType"].Value,
                                    EntrustBS = char.Parse(fareNode.Attributes["EntrustBS"].Value),
                                    FareRate = double.Parse(fareNode.Attributes["FareRate"].Value),
                                    MinimumFare = double.Parse(fareNode.Attributes["MinimumFare"].Value)
                                };
                                accountInfo.FareInfos.Add(fareInfo);
                            }
                        }
                        // 交易员列表
                        else if (accountInfoNode.Name == "Traders")
                        {
                            // 遍历交易员
                            foreach (XmlNode traderNode in accountInfoNode.ChildNodes)
                            {
                                // The XML attribute TraderNo fills the TradeNo property. Mac is
                                // kept as written, hyphens included, and is stripped only when
                                // compared.
                                QuotaDistributionTraderInfo traderInfo = new QuotaDistributionTraderInfo()
                                {
                                    TradeNo = traderNode.Attributes["TraderNo"].Value,
                                    Name = traderNode.Attributes["Name"].Value,
                                    Password = traderNode.Attributes["Password"].Value,
                                    Mac = traderNode.Attributes["Mac"].Value
                                };
                                foreach (XmlNode traderInfoNode in traderNode.ChildNodes)
                                {
                                    // 额度列表
                                    if (traderInfoNode.Name == "QuotaInfos")
                                    {
                                        // 遍历股票
                                        foreach (XmlNode quotaNode in traderInfoNode.ChildNodes)
                                        {
                                            // The Quota attribute fills HodiernalQuota and Rate
                                            // fills BuyOpenRate. These values go through
                                            // ObjectHelper.CastTo rather than the Parse calls used
                                            // for fares.
                                            QuotaDistributionQuotaInfo quotaInfo = new QuotaDistributionQuotaInfo()
                                            {
                                                StockCode = quotaNode.Attributes["StockCode"].Value,
                                                StockName = quotaNode.Attributes["StockName"].Value,
                                                ExchangeType = quotaNode.Attributes["ExchangeType"].Value,
                                                HodiernalQuota = ObjectHelper.CastTo<int>(quotaNode.Attributes["Quota"].Value),
                                                BuyOpenRate = ObjectHelper.CastTo<double>(quotaNode.Attributes["Rate"].Value),
                                                LastPrice = ObjectHelper.CastTo<double>(quotaNode.Attributes["LastPrice"].Value),
                                            };
                                            traderInfo.QuotaInfos.Add(quotaInfo);
                                        }
                                    }
                                }
                                accountInfo.Traders.Add(traderInfo);
                            }
                        }
                    }
                    fileInfo.AccountInfos.Add(accountInfo);
                }

                return fileInfo;
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the null return tells callers the content is
                // unusable.
                UcfContext.LogInfo(ex.Message, "GetQuotaDistributionFileInfo");
                return null;
            }
        }
    }
}
