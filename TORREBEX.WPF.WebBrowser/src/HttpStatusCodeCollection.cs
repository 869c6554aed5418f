/*
 * Maps HTTP status codes to Chinese descriptions through a fixed table that the static constructor
 * builds once and GetDescription reads. Only codes from 400 to 599 are present, with gaps, so
 * success and redirect codes always get the fallback text.
 */
using System.Collections.Generic;

namespace TORREBEX.WPF.WebBrowser
{
    /// <summary>
    /// Http状态码/状态码描述
    /// </summary>
    public class HttpStatusCodeCollection
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        private static Dictionary<int, string> _code;
        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each code may appear once; a duplicate would
        /// make the type initializer fail and every later use of the class throw
        /// TypeInitializationException.
        /// </summary>
        static HttpStatusCodeCollection()
        {
            _code = new Dictionary<int, string>();
            _code.Add(400, "错误请求");
            _code.Add(401, "访问被拒绝");
            _code.Add(402, "付款要求");
            _code.Add(403, "禁止访问");
            _code.Add(404, "找不到页面/服务器上没有此网页");
            _code.Add(405, "方法未被允许");
            _code.Add(406, "客户端浏览器不接受所请求页面的 MIME 类型");
            _code.Add(407, "要求进行代理身份验证");
            _code.Add(408, "请求超时");
            _code.Add(409, "冲突");
            _code.Add(410, "所请求的资源不再可用");
            _code.Add(411, "必须有定义的内容长度");
            _code.Add(412, "前提条件失败");
            _code.Add(413, "请求实体太大");
            _code.Add(414, "请求的 URI 太长");
            _code.Add(415, "不支持的媒体类型");
            _code.Add(416, "所请求的范围无法满足");
            _code.Add(417, "执行失败");
            _code.Add(418, "我是一个茶壶");
            _code.Add(420, "指定一个被忽略的动作");
            _code.Add(422, "禁用的扩展属性资源");
            _code.Add(423, "锁定的错误");
            _code.Add(424, "方法失败/依赖失败");
            _code.Add(426, "必要的升级");
            _code.Add(428, "先决条件要求");
            _code.Add(429, "请求过多");
            _code.Add(431, "头字段（Request Header Fields）太大");
            _code.Add(444, "连接正被无响应关闭（没有办法转发）");
            _code.Add(449, "请求应该在执行后重试");
            _code.Add(450, "该区域已阻止家长控制");

            _code.Add(451, "由于法律原因不可用");

            _code.Add(499, "客户端关闭的请求");
            _code.Add(500, "内部服务器错误/服务器的处理程序错误");
            _code.Add(501, "未实现");
            _code.Add(502, "网关错误");
            _code.Add(503, "服务不可用/由于服务器维护或者过载，服务器当前无法处理请求");
            _code.Add(504, "网关超时");
            _code.Add(505, "HTTP 版本不受支持");
            _code.Add(506, "变量也协商");
            _code.Add(507, "存储空间不足");
            _code.Add(508, "检测到循环");
            _code.Add(509, "超过限制");
            _code.Add(510, "未延长");
            _code.Add(511, "要求网络验证");
            _code.Add(598, "网络读取超时错误");
            _code.Add(599, "网络连接超时错误");
        }

        /// <summary> 
        /// 获取Http状态码说明 
        /// </summary> 
        /// <param name="httpStatusCode">Http状态码</param> 
        /// <returns>状态码说明</returns> 
        public static string GetDescription(int httpStatusCode)
        {
            // A code in the table returns its own text, for example 404 gives the page-not-found
            // description; anything else, such as 200 or 302, falls back to the fixed
            // unknown-status string rather than throwing.
            if (_code.ContainsKey(httpStatusCode))
            {
                return _code[httpStatusCode];
            }
            else
                return "未知状态";
        }
    }
}
