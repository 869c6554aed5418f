/*
 * Runs a caller-supplied Action against a LiteDB file under the application's Cache folder. Call
 * first makes sure the directory and the file exist, then opens the database, invokes Action and
 * disposes the connection, so each Call uses a fresh connection. Exceptions from setup or from the
 * action are logged through HsLogger and not rethrown, so Call returns normally either way.
 */
using LiteDB;
using TORREBEX.Log;
using System;
using System.IO;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    public class Func
    {
        /// <summary>
        /// 缓存数据
        /// </summary>
        string _liteDB = AppDomain.CurrentDomain.BaseDirectory + "Cache//AlphaLiteDB.db";
        HsLogger Log = HsLogger.Instance;

        public Func()
        {
        }

        bool CreateDB()
        {
            try
            {
                string dir = System.IO.Path.GetDirectoryName(_liteDB);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (!File.Exists(_liteDB))
                {
                    File.Create(_liteDB).Dispose();
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
                return false;
            }


        }

        /// <summary>
        ///对本地缓存数据库的操作
        /// </summary>
        public Action<LiteDatabase> Action { get; set; }


        public void Call()
        {
            // If the directory or the file cannot be created, the action is skipped after the
            // error is logged.
            if (!CreateDB()) return;
            try
            {
                using (var db = new LiteDatabase(_liteDB))
                {
                    // 在这里对数据库进行你的操作
                    Action?.Invoke(db);
                }
            }
            catch (Exception ex)

            {
                Log.LogException(ex);
            }


        }
    }
}
