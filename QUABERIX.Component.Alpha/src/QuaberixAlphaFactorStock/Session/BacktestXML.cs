/*
 * Reads the system setting XML file at the path held in _systemSettingPath, loading the file
 * afresh on every call and keeping nothing between calls. GetSession turns the first AlphaService
 * element into a BacktestSession, while GetBacktestInfoList and GetBatchID read from the first
 * Cache element. Failures are absorbed rather than thrown: GetSession gives null, GetBatchID gives
 * an empty string, and GetBacktestInfoList gives whatever entries it gathered before the failure.
 */
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using System;
using System.Collections.Generic;
using System.Xml;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Session
{
    internal class BacktestXML
    {
        /// <summary>
        /// Copied once from AlphaStatic.SystemSettingPath when the class is first used; all three
        /// readers load this same file.
        /// </summary>
        internal static string _systemSettingPath = AlphaStatic.SystemSettingPath;

        internal static BacktestSession GetSession()
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external resources such as DTDs or entities
            // that the file names.
            doc.XmlResolver = null;
            BacktestSession session = new BacktestSession();

            try
            {
                doc.Load(_systemSettingPath);
                // The // path matches the first AlphaService element at any depth; the reads below
                // look only at its direct children.
                XmlNode xmlnode = doc.SelectSingleNode("//AlphaService");

                if (xmlnode == null)
                    return null;

                // The fields are read in this order. If a node is missing or a number fails to
                // parse, null is returned so that the caller does not cache a partly filled
                // session.
                session.BacktestDetailQuery = xmlnode.SelectSingleNode("BacktestDetailQuery").InnerText;
                session.Host = xmlnode.SelectSingleNode("Host").InnerText;
                session.HomePage = xmlnode.SelectSingleNode("HomePage").InnerText;
                session.LoginURL = xmlnode.SelectSingleNode("LoginURL").InnerText;
                session.CheckServerURI = xmlnode.SelectSingleNode("CheckServerURI").InnerText;
                session.AuthCode = xmlnode.SelectSingleNode("AuthCode").InnerText;
                session.AccountType = xmlnode.SelectSingleNode("AccountType").InnerText;
                session.PositionInfoQuery = xmlnode.SelectSingleNode("PositionInfoQuery").InnerText;
                session.BacktestStart = xmlnode.SelectSingleNode("BacktestStart").InnerText;
                session.BacktestProgressQuery = xmlnode.SelectSingleNode("BacktestProgressQuery").InnerText;
                session.ModelInfoQuery = xmlnode.SelectSingleNode("ModelInfoQuery").InnerText;
                session.PoolInfoQuery = xmlnode.SelectSingleNode("PoolInfoQuery").InnerText;
                session.ModelInfoQueryList = xmlnode.SelectSingleNode("ModelInfoQueryList").InnerText;
                session.PoolInfoQueryList = xmlnode.SelectSingleNode("PoolInfoQueryList").InnerText;
                session.FactorInfoQueryList = xmlnode.SelectSingleNode("FactorInfoQueryList").InnerText;
                session.BacktestRiskQuery = xmlnode.SelectSingleNode("BacktestRiskQuery").InnerText;
                // int.Parse uses the current culture with integer style, so these three values
                // must be plain whole numbers such as 30000; group separators or decimals fail the
                // parse.
                session.TimeOut = int.Parse(xmlnode.SelectSingleNode("TimeOut").InnerText);
                session.GetProgressTimeOut = int.Parse(xmlnode.SelectSingleNode("GetProgressTimeOut").InnerText);
                session.GetProgressInterval = int.Parse(xmlnode.SelectSingleNode("GetProgressInterval").InnerText);
                session.BacktestStop = xmlnode.SelectSingleNode("BacktestStop").InnerText;
                session.SceneCalendar = xmlnode.SelectSingleNode("SceneCalendar").InnerText;
                session.SceneCalendarList = xmlnode.SelectSingleNode("SceneCalendarList").InnerText;
                session.SystemSetting = xmlnode.SelectSingleNode("SystemSetting").InnerText;
            }
            catch (Exception)
            {
                return null;
            }
            finally { }

            return session;
        }

        internal static List<BackTestInfo> GetBacktestInfoList()
        {
            List<BackTestInfo> backtestSessions = new List<BackTestInfo>();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            try
            {
                doc.Load(_systemSettingPath);
                XmlNode xmlnode = doc.SelectSingleNode("//Cache");

                // Null comes back only when no Cache element exists; a load or read failure
                // instead falls through to return the list built so far, which may be empty.
                if (xmlnode == null)
                    return null;

                // Each child node of BacktestIDList becomes one entry, in document order; GearNo
                // is its 1-based position as text, so the third child gets GearNo "3" with that
                // child's text as BackTestID.
                for (int index = 0; index < xmlnode.SelectSingleNode("BacktestIDList").ChildNodes.Count; index++)
                {
                    BackTestInfo info = new BackTestInfo();
                    info.GearNo = (index + 1).ToString();
                    info.BackTestID = xmlnode.SelectSingleNode("BacktestIDList").ChildNodes[index].InnerText;
                    backtestSessions.Add(info);
                }
            }
            catch (Exception)
            {

            }
            finally { }

            return backtestSessions;
        }

        internal static string GetBatchID()
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            BacktestSession session = new BacktestSession();
            string batchID = string.Empty;

            try
            {
                doc.Load(_systemSettingPath);
                XmlNode xmlnode = doc.SelectSingleNode("//Cache");

                // A missing Cache element and any failure while loading or reading both end in an
                // empty string.
                if (xmlnode == null)
                    return string.Empty;

                // Takes the text of the BacthID child of Cache; if that child is absent, the
                // resulting exception is caught and batchID stays empty.
                batchID = xmlnode.SelectSingleNode("BacthID").InnerText;
            }
            catch (Exception)
            {

            }

            return batchID;
        }
    }
}
