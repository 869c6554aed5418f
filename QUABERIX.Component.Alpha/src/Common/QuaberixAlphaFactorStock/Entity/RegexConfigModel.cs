/*
 * Holds input-validation patterns as public string fields; NameInputRegex also matches an empty
 * string, since {0,} allows zero characters.
 */
namespace QUABERIX.Component.Alpha.Common.QuaberixAlphaFactorStock.Entity
{
    public class RegexConfigModel
    {
        /// <summary>
        /// 纯中文
        /// </summary>
        public string NameInputRegex = "^[\\u4e00-\\u9fa5]{0,}$";
        /// <summary>
        /// 保留1位小数
        /// </summary>
        public string NumInputRegex = "";
    }
}
