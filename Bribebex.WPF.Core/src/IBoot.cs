/*
 * Launcher startup settings: section, operator and password, user type, token, and first-run and
 * re-login flags, plus an untyped option setter.
 */
using System.IO.Pipes;
using System.Windows;
using Bribebex.Core;

namespace Bribebex.WPF.Core {
    /// <summary>
    /// 启动器初始化相关参数配置
    /// </summary>
    public interface IBoot {
        bool IsFirst { get; set; }
        /// <summary>
        /// Takes object, so each implementation decides which option types it accepts and casts
        /// them.
        /// </summary>
        void SetOption(object option);
        string SectionNo { get; set; }
        string OperatorNo { get; set; }
        string Password { get; set; }
        bool IsReLogin { get; set; }
        string UserTypeStr { get; set; }
        string TokenStr { get; set; }
    }
}
