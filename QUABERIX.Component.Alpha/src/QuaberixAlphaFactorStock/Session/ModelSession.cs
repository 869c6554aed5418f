/*
 * Loads the service host and resource paths from the system settings XML when constructed, then
 * sends model, stock-pool and factor requests built by reflection from an entity object.
 * SendHttpData and SendHttpDataAsync read ApiInfoAttribute on the request type to choose the HTTP
 * verb from the operation name, and turn properties that carry JsonProperty into request
 * parameters. Both then pass the request to GetResponse. GetResponse adds user_id and the login
 * cookie, picks the resource path from the result type or else the request type, and unpacks the
 * server's ResultInfo envelope into the result and a Result<string> message. LoginInfo stays null
 * until Login runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Session
{
    #region 数据管理
    public class ModelSession
    {

        #region 组建属性

        /// <summary>
        /// 登录的信息
        /// </summary>
        public Common.LoginInfo LoginInfo { get; private set; }
        /// <summary>
        /// ip
        /// </summary>
        public string Host { get; set; }

        public string ModelInfoQuery { get; set; }
        /// <summary>
        /// 证券池信息
        /// </summary>
        public string PoolInfoQuery { get; set; }

        public string ModelInfoQueryList { get; set; }

        public string PoolInfoQueryList { get; set; }

        public string FactorInfoQueryList { get; set; }

        #endregion

        #region 业务逻辑
        /// <summary>
        /// Backing field for AlphaContext, created on the first read of the property and reused for
        /// every later read.
        /// </summary>
        AlphaContext _alphaContext = null;
        public AlphaContext AlphaContext
        {
            get
            {
                if (_alphaContext == null)
                    _alphaContext = new AlphaContext();
                return _alphaContext;
            }
        }
        /// <summary>
        /// Settings come from the file at BacktestXML._systemSettingPath; the constructor never
        /// throws for a missing or malformed file.
        /// </summary>
        public ModelSession()
        {

            var doc = new System.Xml.XmlDocument();
            try
            {
                // Any failure while loading or reading is swallowed by the empty catch below,
                // including reading InnerText on a missing child node. Properties set before the
                // failure keep their values and the rest stay null.
                doc.Load(BacktestXML._systemSettingPath);
                var root = doc.SelectSingleNode("//AlphaService");
                // Without an AlphaService element every path and Host stay null, and a later Login
                // then throws on new Uri(null).
                if (root == null)
                    return;
                // Child element names must match exactly, because XPath node names are
                // case-sensitive.
                Host = root.SelectSingleNode("Host").InnerText;
                ModelInfoQuery = root.SelectSingleNode("ModelInfoQuery").InnerText;
                PoolInfoQuery = root.SelectSingleNode("PoolInfoQuery").InnerText;
                ModelInfoQueryList = root.SelectSingleNode("ModelInfoQueryList").InnerText;
                PoolInfoQueryList = root.SelectSingleNode("PoolInfoQueryList").InnerText;
                FactorInfoQueryList = root.SelectSingleNode("FactorInfoQueryList").InnerText;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        /// <param name="companyId">公司id</param>
        /// <returns></returns>
        public Common.LoginInfo Login(string userName, string password, string companyId)
        {
            // A new record replaces any earlier one, and its cookies go with it.
            LoginInfo = new Common.LoginInfo { operator_no = userName, company_id = companyId };
            LoginInfo.CookieContainer = new CookieContainer();
            // A null Host throws ArgumentNullException and a relative one throws
            // UriFormatException, which leaves LoginInfo set with an empty cookie container.
            var uri = new Uri(Host);
            // The cookie is scoped to the host name of Host and to path "/", with maximum expiry,
            // so every request that uses this container sends it.
            var cookie = new System.Net.Cookie
            {
                Name = "company_id",
                Domain = uri.Host,
                Path = "/",
                Value = companyId,
                Secure = false,
                Expires = DateTime.MaxValue,
                Expired = false,
                HttpOnly = false,
            };
            LoginInfo.CookieContainer.Add(cookie);
            return LoginInfo;
        }

        /// <summary>
        /// 通过WEBAPI 获取服务器数据
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <param name="method"></param>
        /// <param name="message">返回的消息</param>
        /// <returns></returns>
        internal bool SendHttpData<T1, T2>(T1 data, ref T2 result, string method, ref Common.Result<string> message)
        {
            // Returns false at once, without any request, when data is null or method is empty.
            var isSuccess = false;
            if (data == null || string.IsNullOrEmpty(method))
                return isSuccess;
            var req = new Common.Request();
            req.Domain = Host;
            // Reflection reads the declared type T1 and not the runtime type of data, so a derived
            // object passed as its base type exposes only the base type's attributes and
            // properties.
            Type type = typeof(T1);
            // Only the first ApiInfoAttribute is used, because of the break below. The method
            // name's prefix picks which of its Add, Delete, Query or Update strings names the
            // verb, compared without regard to case. For example, "queryPools" with Query set to
            // "get" parses to Method.GET. With no attribute or no matching prefix, req.Method
            // keeps its default.
            foreach (object o in type.GetCustomAttributes(typeof(Entity.ApiInfoAttribute), true))
            {
                Entity.ApiInfoAttribute attrApi = o as Entity.ApiInfoAttribute;
                if (attrApi != null)
                {
                    if (method.StartsWith("Add", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The uppercased text must be a member name of Common.Enums.Method;
                        // anything else makes Enum.Parse throw ArgumentException, which is not
                        // caught in this method.
                        req.Method = (Common.Enums.Method)Enum.Parse(typeof(Common.Enums.Method), attrApi.Add.ToUpper());
                    }
                    else if (method.StartsWith("Delete", StringComparison.InvariantCultureIgnoreCase))
                    {
                        req.Method = (Common.Enums.Method)Enum.Parse(typeof(Common.Enums.Method), attrApi.Delete.ToUpper());
                    }
                    else if (method.StartsWith("Query", StringComparison.InvariantCultureIgnoreCase))
                    {
                        req.Method = (Common.Enums.Method)Enum.Parse(typeof(Common.Enums.Method), attrApi.Query.ToUpper());
                    }
                    else if (method.StartsWith("Update", StringComparison.InvariantCultureIgnoreCase))
                    {

                        req.Method = (Common.Enums.Method)Enum.Parse(typeof(Common.Enums.Method), attrApi.Update.ToUpper());
                    }
                    break; 
                }
            }
            // Every public property is examined, but a property without a JsonProperty attribute
            // is never sent.
            System.Reflection.PropertyInfo[] infos = type.GetProperties();
            var bIni = false;
            if (infos != null && infos.Length > 0)
            {
                foreach (System.Reflection.PropertyInfo info in infos)
                {
                    // bIni is set afresh for each property, so one property's InitiJson setting
                    // never carries over to the next.
                    object[] attrs = info.GetCustomAttributes(typeof(Entity.ApiInfoAttribute), true);
                    if (attrs != null && attrs.Length > 0)
                    {
                        Entity.ApiInfoAttribute attrApi = attrs[0] as Entity.ApiInfoAttribute;
                        bIni = attrApi.InitiJson;
                    }
                    else
                    {
                        bIni = false;
                    }
                    object[] attrJsons = info.GetCustomAttributes(typeof(Newtonsoft.Json.JsonPropertyAttribute), true);
                    if (attrJsons != null && attrJsons.Length > 0)
                    {
                        Newtonsoft.Json.JsonPropertyAttribute attrJson = attrJsons[0] as Newtonsoft.Json.JsonPropertyAttribute;
                        if (bIni)
                        {
                            // With InitiJson set, the value is always sent as JSON: a list of 1
                            // and 2 becomes "[1,2]" and a null becomes the text "null".
                            req.AddParameters(attrJson.PropertyName, Newtonsoft.Json.JsonConvert.SerializeObject(info.GetValue(data, null)));
                        }
                        else
                        {
                            // Without InitiJson, null values are left out and any other value is
                            // sent through ToString, so an int holding 7 is sent as "7".
                            if (info.GetValue(data, null) != null)
                            {
                                req.AddParameters(attrJson.PropertyName, info.GetValue(data, null).ToString());
                            }
                        }
                    }
                }
            }
            // Verb and parameters are ready at this point; GetResponse adds the user and cookie,
            // picks the path, runs the request and fills result, isSuccess and message.
            GetResponse(ref data, ref result, ref isSuccess, req, ref message);
            return isSuccess;
        }

        /// <summary>
        /// 通过WEBAPI 获取服务器数据(异步)
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <param name="method"></param>
        /// <param name="message">返回的消息</param>
        /// <returns></returns>
        internal System.Threading.Tasks.Task<Tuple<bool, T2>> SendHttpDataAsync<T1, T2>(T1 data, T2 result, string method, ref Common.Result<string> message)
        {
            // A lambda cannot capture a ref parameter, so message is copied to a local. The task
            // writes to that copy, and the caller sees those writes only if Result<string> is a
            // reference type.
            var messages = message;
            // All building and sending runs in a thread-pool task, so an exception such as a
            // failed Enum.Parse faults the returned task instead of being thrown from this call.
            return System.Threading.Tasks.Task.Run(() =>
              {
                  var isSuccess = false;
                  if (data == null || string.IsNullOrEmpty(method))
                      return new Tuple<bool, T2>(isSuccess, result);
                  var req = new Common.Request();
                  req.Domain = Host;
                  req.CookieContainer = LoginInfo?.CookieContainer;
                  Type type = typeof(T1);
                  foreach (object o in type.GetCustomAttributes(typeof(Entity.ApiInfoAttribute), true))
                  {
                      Entity.ApiInfoAttribute attrApi = o as Entity.ApiInfoAttribute;
                      if (attrApi != null)
                      {
                          if (method.StartsWith("Add", StringComparison.InvariantCultureIgnoreCase))
                          {
                              req.Method = (Common.Enums.Method)Enum.Parse(typeof(Common.Enums.Method), attrApi.Add.ToUpper());
                          }
                          else if (method.StartsWith("Delete", StringComparison.InvariantCultureIgnoreCase))
                          {
                              req.Method = (Common.Enums.Method)Enum.Parse(typeof(Common.Enums.Method), attrApi.Delete.ToUpper());
                          }
                          else if (method.StartsWith("Query", StringComparison.InvariantCultureIgnoreCase))
                          {
                              req.Method = (Common.Enums.Method)Enum.Parse(typeof(Common.Enums.Method), attrApi.Query.ToUpper());
                          }
                          else if (method.StartsWith("Update", StringComparison.InvariantCultureIgnoreCase))
                          {

                              req.Method = (Common.Enums.Method)Enum.Parse(typeof(Common.Enums.Method), attrApi.Update.ToUpper());
                          }
                          break;
                      }
                  }
                  // Maps properties to parameters in exactly the same way as SendHttpData.
                  System.Reflection.PropertyInfo[] infos = type.GetProperties();
                  var bIni = false;
                  if (infos != null && infos.Length > 0)
                  {
                      foreach (System.Reflection.PropertyInfo info in infos)
                      {
                          object[] attrs = info.GetCustomAttributes(typeof(Entity.ApiInfoAttribute), true);
                          if (attrs != null && attrs.Length > 0)
                          {
                              Entity.ApiInfoAttribute attrApi = attrs[0] as Entity.ApiInfoAttribute;
                              bIni = attrApi.InitiJson;
                          }
                          else
                          {
                              bIni = false;
                          }
                          object[] attrJsons = info.GetCustomAttributes(typeof(Newtonsoft.Json.JsonPropertyAttribute), true);
                          if (attrJsons != null && attrJsons.Length > 0)
                          {
                              Newtonsoft.Json.JsonPropertyAttribute attrJson = attrJsons[0] as Newtonsoft.Json.JsonPropertyAttribute;
                              if (bIni)
                              {
                                  req.AddParameters(attrJson.PropertyName, Newtonsoft.Json.JsonConvert.SerializeObject(info.GetValue(data, null)));
                              }
                              else
                              {
                                  if (info.GetValue(data, null) != null)
                                      req.AddParameters(attrJson.PropertyName, info.GetValue(data, null).ToString());
                              }
                          }
                      }
                  }
                  GetResponse(ref data, ref result, ref isSuccess, req, ref messages);
                  // The tuple carries the success flag and whatever GetResponse assigned to
                  // result.
                  return new Tuple<bool, T2>(isSuccess, result);
              });
        }

        /// <summary>
        /// Finishes a request prepared by the two senders: it adds user_id and the login cookie,
        /// chooses path and JSON shape by type, sets isSuccess only from the server reply and
        /// records the error number and text in message.
        /// </summary>
        private void GetResponse<T1, T2>(ref T1 data, ref T2 result, ref bool isSuccess, Common.Request req, ref Common.Result<string> message)
        {
            req.AddParameters("user_id", LoginInfo?.operator_no);
            req.CookieContainer = LoginInfo?.CookieContainer;
            // Matching uses exact types. T2 must be exactly IEnumerable of ApiGeneData,
            // ApiStockPool or ApiStrategyModel, so a List result type does not match; otherwise T1
            // of ApiStockPool or ApiStrategyModel selects a single-item path. Any other pairing
            // sends nothing and leaves isSuccess and message as passed in.
            if (typeof(T2) == typeof(IEnumerable<Common.ApiGeneData>))
            {
                // Factor lists arrive as ResultInfo<T2>, whose Data is the list itself.
                req.Resource = FactorInfoQueryList;
                try
                {
                    var r = req.GetResponse();
                    if (r.Status == System.Net.HttpStatusCode.OK)
                    {
                        // Only this branch wraps deserialization in its own try, so a malformed
                        // body here is logged with its raw content and reported as ErrorNo "-1".
                        try
                        {
                            var jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Entity.JsonObject.ResultInfo<T2>>(r.Content);
                            if (jsonObj != null)
                            {
                                result = jsonObj.Data;
                                // Success needs both ErrorNo 0 and non-null Data. ErrorNo 0 with
                                // Data null still yields false, while message receives ErrorNo
                                // "0".
                                isSuccess = jsonObj.ErrorNo == 0 ? true : false;
                                isSuccess = result == null ? false : isSuccess;
                                message.ErrorNo = jsonObj.ErrorNo.ToString();
                                message.ErrorInfo = jsonObj.ErrorInfo;
                                if (!isSuccess)
                                {
                                    // For a reply the server marks as failed, this branch logs
                                    // both the error text and the whole response body.
                                    AlphaStatic.Logger.LogError(jsonObj.ErrorInfo.ToString());
                                    AlphaStatic.Logger.LogError("响应信息：" + r.Content);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            AlphaStatic.Logger.LogError("响应信息：" + r.Content);
                            AlphaStatic.Logger.LogError("错误信息：" + ex.Message);
                            isSuccess = false;
                            message.ErrorNo = "-1";
                            message.ErrorInfo = ex.Message.ToString();
                        }


                    }
                    else
                    {
                        // A non-200 status leaves isSuccess false and reports "-1" with the
                        // numeric code and the helper's text, so a 404 gives "404:" followed by
                        // that text.
                        message.ErrorNo = "-1";
                        message.ErrorInfo = string.Format("{0}:{1}", (int)r.Status, Common.Helper.HttpStatusCodeError.GetHttpErrorInfo(r.Status));
                    }
                }
                catch (Exception ex)
                {
                    AlphaStatic.Logger.LogError(ex.Message.ToString());
                    message.ErrorNo = "-1";
                    message.ErrorInfo = ex.Message.ToString();
                }
            }
            else if (typeof(T2) == typeof(IEnumerable<Entity.ApiStockPool>))
            {
                // Stock pools sit one level deeper: the envelope's Data is an
                // ApiStockPoolList<T2>, and the list is its ModelList.
                req.Resource = PoolInfoQueryList;
                try
                {
                    var r = req.GetResponse();
                    if (r.Status == System.Net.HttpStatusCode.OK)
                    {
                        // If the body deserializes to null, nothing is assigned and message keeps
                        // its incoming values.
                        var jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Entity.JsonObject.ResultInfo<Entity.ApiStockPoolList<T2>>>(r.Content);
                        if (jsonObj != null)
                        {
                            var stockPoolList = jsonObj.Data;
                            // If Data is missing this access throws, and the outer catch reports
                            // ErrorNo "-1" with the exception message.
                            result = stockPoolList.ModelList;

                            isSuccess = jsonObj.ErrorNo == 0 ? true : false;
                            isSuccess = result == null ? false : isSuccess;
                            message.ErrorNo = jsonObj.ErrorNo.ToString();
                            message.ErrorInfo = jsonObj.ErrorInfo;
                            if (!isSuccess)
                            {
                                AlphaStatic.Logger.LogError(jsonObj.ErrorInfo.ToString());
                            }
                        }
                    }
                    else
                    {
                        message.ErrorNo = "-1";
                        message.ErrorInfo = string.Format("{0}:{1}", (int)r.Status, Common.Helper.HttpStatusCodeError.GetHttpErrorInfo(r.Status));
                    }
                }
                catch (Exception ex)
                {
                    AlphaStatic.Logger.LogError(ex.Message.ToString());
                    message.ErrorNo = "-1";
                    message.ErrorInfo = ex.Message.ToString();
                }
            }
            else if (typeof(T2) == typeof(IEnumerable<Entity.ApiStrategyModel>))
            {
                // Strategy models use the same nested shape, with the list held in
                // ApiStrategyModelList<T2>.ModelList.
                req.Resource = ModelInfoQueryList;
                try
                {
                    var r = req.GetResponse();
                    if (r.Status == System.Net.HttpStatusCode.OK)
                    {
                        var jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Entity.JsonObject.ResultInfo<Entity.ApiStrategyModelList<T2>>>(r.Content);
                        if (jsonObj != null)
                        {
                            var modelList = jsonObj.Data;
                            result = modelList.ModelList;
                            isSuccess = jsonObj.ErrorNo == 0 ? true : false;
                            isSuccess = result == null ? false : isSuccess;
                            message.ErrorNo = jsonObj.ErrorNo.ToString();
                            message.ErrorInfo = jsonObj.ErrorInfo;
                            if (!isSuccess)
                            {
                                AlphaStatic.Logger.LogError(jsonObj.ErrorInfo.ToString());
                            }
                        }
                    }
                    else
                    {
                        message.ErrorNo = "-1";
                        message.ErrorInfo = string.Format("{0}:{1}", (int)r.Status, Common.Helper.HttpStatusCodeError.GetHttpErrorInfo(r.Status));
                    }
                }
                catch (Exception ex)
                {
                    AlphaStatic.Logger.LogError(ex.Message.ToString());
                    message.ErrorNo = "-1";
                    message.ErrorInfo = ex.Message.ToString();
                }
            }
            else if (typeof(T1) == typeof(Entity.ApiStockPool))
            {
                req.Resource = PoolInfoQuery;
                GetModel(ref data, ref result, ref isSuccess, req, ref message);
            }
            else if (typeof(T1) == typeof(Entity.ApiStrategyModel))
            {
                req.Resource = ModelInfoQuery;
                GetModel(ref data, ref result, ref isSuccess, req, ref message);
            }
        }

        /// <summary>
        /// Builds a name from T2. A type whose Name contains "IEnumer" gives "IE" plus its first
        /// generic argument's name, so IEnumerable&lt;ApiStockPool&gt;, whose Name is
        /// "IEnumerable`1", gives "IEApiStockPool". Any other type gives its plain Name, such as
        /// "ApiStockPool".
        /// </summary>
        private string GetPathName<T2>()
        {
            Type type = typeof(T2);
            if (type.Name.Contains("IEnumer"))
            {
                var name = type.GenericTypeArguments[0].Name;
                return "IE" + name;
            }
            else
            {
                return type.Name;
            }

        }

        /// <summary>
        /// Unpacks a single object: the envelope's Data is read directly as T2. It applies the same
        /// success rule as the list branches (HTTP 200, ErrorNo 0, non-null Data) and the same "-1"
        /// reporting for a bad status or an exception.
        /// </summary>
        private void GetModel<T1, T2>(ref T1 data, ref T2 result, ref bool isSuccess, Common.Request req, ref Common.Result<string> message)
        {
            try
            {
                var r = req.GetResponse();
                if (r.Status == System.Net.HttpStatusCode.OK)
                {
                    var jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Entity.JsonObject.ResultInfo<T2>>(r.Content);
                    if (jsonObj != null)
                    {
                        result = jsonObj.Data;
                        isSuccess = jsonObj.ErrorNo == 0 ? true : false;
                        isSuccess = result == null ? false : isSuccess;
                        message.ErrorNo = jsonObj.ErrorNo.ToString();
                        message.ErrorInfo = jsonObj.ErrorInfo;
                        if (!isSuccess)
                        {
                            AlphaStatic.Logger.LogError(jsonObj.ErrorInfo.ToString());
                        }
                    }
                }
                else
                {
                    message.ErrorNo = "-1";
                    message.ErrorInfo = string.Format("{0}:{1}", (int)r.Status, Common.Helper.HttpStatusCodeError.GetHttpErrorInfo(r.Status));
                }
            }
            catch (Exception ex)
            {
                AlphaStatic.Logger.LogError(ex.Message.ToString());
                message.ErrorNo = "-1";
                message.ErrorInfo = ex.Message.ToString();
            }
        }
        #endregion
    }
    #endregion
}
