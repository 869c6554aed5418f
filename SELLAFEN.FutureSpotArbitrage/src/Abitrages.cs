using QUABERIX.Core;
using QUABERIX.Common.Models;
using System.Windows;
using Newtonsoft.Json;
using QUABERIX.Common;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using QUABERIX.Component.Quote;
using ModulusFE;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 实时信息处理器
    /// </summary>
    /// <param name="code"></param>
    public delegate void RealTimeFieldUpdate(FullCode code);
}
