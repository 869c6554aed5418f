/*
 * Collects one futures contract for a spread portfolio and, in add mode, appends it to the
 * portfolio's detail list. Setting Snapshot refreshes StockName from it. OnOK runs Validate, then
 * either just closes when IsModify is set or calls Save to append a new
 * FutureSpreadPortfolioDetail. After saving it closes, unless EnableRepeat keeps the dialog open
 * for another entry. In add mode, Portfolio and Snapshot must be supplied before OK, and the base
 * Container is cast to QCControl to show every message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using TORREBEX.Log;
using QUABERIX.Common.Models;
namespace SELLAFEN.FutureSpreadAnalysis;

/// <summary>
/// 期货组合编辑器.
/// </summary>
public class FutureSpreadDetailEditor : Editor
{
    /// <summary>
    /// 获取或设置 期货组合.
    /// </summary>
    public FutureSpreadPortfolio Portfolio { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

    /// <summary>
    /// 获取或设置 行情快照.
    /// </summary>
    public QuoteSnapshot Snapshot
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<QuoteSnapshot>(() => Snapshot);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            // The value is stored before LoadStockName runs, because that method reads it back
            // through the getter. Every assignment refreshes the name, and assigning null clears
            // StockName to empty.
            SetValue(() => Snapshot, value);
            LoadStockName();
        }
    }

    /// <summary>
    /// 获取或设置 期货品种列表.
    /// </summary>
    public List<string> MarketTypeCodes
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<List<string>>(() => MarketTypeCodes);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => MarketTypeCodes, value);
        }
    }

    /// <summary>
    /// 获取或设置 证券代码.
    /// </summary>
    public string StockCode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<string>(() => StockCode);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            // The equality guard skips SetValue when the code is unchanged, so assigning the same
            // string twice makes no second write to the store.
            if (StockCode != value)
            {
                SetValue(() => StockCode, value);
            }
        }
    }

    /// <summary>
    /// 获取或设置 修改编辑器证券代码.
    /// </summary>
    public string ModifyStockCode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<string>(() => ModifyStockCode);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            if (ModifyStockCode != value)
            {
                SetValue(() => ModifyStockCode, value);
            }
        }
    }

    /// <summary>
    /// 获取或设置 证券名称.
    /// </summary>
    public string StockName
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<string>(() => StockName);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => StockName, value);
        }
    }

    /// <summary>
    /// 获取或设置 交易所.
    /// </summary>
    public string MarketCode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<string>(() => MarketCode);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => MarketCode, value);
        }
    }

    /// <summary>
    /// 获取或设置 数量.
    /// </summary>
    public int? Amount
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<int?>(() => Amount);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => Amount, value);
        }
    }

    /// <summary>
    /// 获取或设置 相对权重.
    /// </summary>
    public double RelativeWeight
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<double>(() => RelativeWeight);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => RelativeWeight, value);
        }
    }

    /// <summary>
    /// 获取或设置 轮转类型.
    /// </summary>
    public RoundType RoundType
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<RoundType>(() => RoundType);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => RoundType, value);
        }
    }

    /// <summary>
    /// 启用重复输入
    /// </summary>
    public bool EnableRepeat
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.GetValue<bool>(() => EnableRepeat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            SetValue(() => EnableRepeat, value);
        }
    }

    /// <summary>
    /// 初始化 FutureSpreadDetailEditor 类的新实例.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public FutureSpreadDetailEditor()
    {
        // Seeds the variety list with four fixed entries. A later assignment replaces the whole
        // list through the setter.
        MarketTypeCodes = new List<string> { caM8D6FTqlAVeE9Rxy.QbNupE1rrQQTkBd7aO.Ur3aOjomiP(606), caM8D6FTqlAVeE9Rxy.QbNupE1rrQQTkBd7aO.Ur3aOjomiP(618), caM8D6FTqlAVeE9Rxy.QbNupE1rrQQTkBd7aO.Ur3aOjomiP(630), caM8D6FTqlAVeE9Rxy.QbNupE1rrQQTkBd7aO.Ur3aOjomiP(642) };
    }

    /// <summary>
    /// 确定按钮回调.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnOK()
    {
        try
        {
            // A false result leaves the dialog open with no state change; Validate has already
            // shown its own message.
            if (Validate())
            {
                // In modify mode nothing is saved here, and Validate and Save both skip their work
                // when IsModify is set. OK therefore just closes with a true result.
                if (base.IsModify)
                {
                    base.DialogResult = true;
                }
                else
                {
                    Save();
                    // With repeat entry on, the dialog stays open after the detail is added.
                    if (!EnableRepeat)
                    {
                        base.DialogResult = true;
                        return;
                    }
                    // Clearing the code and amount readies the form for the next contract.
                    // Snapshot, StockName and MarketCode keep their old values until they are
                    // replaced.
                    StockCode = string.Empty;
                    Amount = null;
                }
            }
        }
        catch (Exception ex)
        {
            // Exceptions from Validate or Save land here and are shown with their message instead
            // of propagating. DialogResult stays unset, so the dialog remains open.
            QCControl qCControl = (QCControl)(object)base.Container;
            qCControl.MessageBox.Show(ex.Message, caM8D6FTqlAVeE9Rxy.QbNupE1rrQQTkBd7aO.Ur3aOjomiP(654), MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }

    /// <summary>
    /// 验证
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool Validate()
    {
        // Every check applies only when adding; in modify mode this method returns true without
        // checking anything.
        if (!base.IsModify)
        {
            QCControl qCControl = (QCControl)(object)base.Container;
            if (string.IsNullOrEmpty(StockCode))
            {
                qCControl.MessageBox.Show(caM8D6FTqlAVeE9Rxy.QbNupE1rrQQTkBd7aO.Ur3aOjomiP(662), caM8D6FTqlAVeE9Rxy.QbNupE1rrQQTkBd7aO.Ur3aOjomiP(682), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            if (Snapshot == null)
            {
                qCControl.MessageBox.Show(caM8D6FTqlAVeE9Rxy.QbNupE1rrQQTkBd7aO.Ur3aOjomiP(690), caM8D6FTqlAVeE9Rxy.QbNupE1rrQQTkBd7aO.Ur3aOjomiP(682), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            // Name and market are copied from the snapshot before the name check. A snapshot
            // without a name fails the next test, and a passing one leaves both fields ready for
            // Save.
            StockName = Snapshot.Name;
            MarketCode = Snapshot.MarketCode;
            // An empty name, or a code equal to one fixed value, is rejected with the same message
            // as a missing snapshot.
            if (string.IsNullOrEmpty(StockName) || StockCode == caM8D6FTqlAVeE9Rxy.QbNupE1rrQQTkBd7aO.Ur3aOjomiP(710))
            {
                qCControl.MessageBox.Show(caM8D6FTqlAVeE9Rxy.QbNupE1rrQQTkBd7aO.Ur3aOjomiP(690), caM8D6FTqlAVeE9Rxy.QbNupE1rrQQTkBd7aO.Ur3aOjomiP(682), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            // The duplicate check is an exact, case-sensitive string comparison of StockCode
            // against every existing detail. A portfolio that already holds the same code rejects
            // the entry.
            if (Portfolio.Details.Any((FutureSpreadPortfolioDetail b) => b.StockCode == StockCode))
            {
                qCControl.MessageBox.Show(caM8D6FTqlAVeE9Rxy.QbNupE1rrQQTkBd7aO.Ur3aOjomiP(728), caM8D6FTqlAVeE9Rxy.QbNupE1rrQQTkBd7aO.Ur3aOjomiP(682), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 保存
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Save()
    {
        if (!base.IsModify)
        {
            FutureSpreadPortfolioDetail futureSpreadPortfolioDetail = new FutureSpreadPortfolioDetail();
            futureSpreadPortfolioDetail.StockCode = StockCode;
            futureSpreadPortfolioDetail.StockName = StockName;
            futureSpreadPortfolioDetail.MarketCode = MarketCode;
            // A blank amount defaults to one: a null Amount gives 1, 5 gives 5, and 0 stays 0.
            futureSpreadPortfolioDetail.Amount = Amount ?? 1;
            FutureSpreadPortfolioDetail item = futureSpreadPortfolioDetail;
            // Save appends directly and repeats no duplicate check, so it depends on Validate
            // having run first.
            Portfolio.Details.Add(item);
        }
    }

    /// <summary>
    /// 加载合约简称
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LoadStockName()
    {
        try
        {
            // A null snapshot and an empty name both map to an empty StockName rather than null.
            if (Snapshot == null || string.IsNullOrEmpty(Snapshot.Name))
            {
                StockName = string.Empty;
            }
            else
            {
                StockName = Snapshot.Name;
            }
        }
        catch (Exception e)
        {
            // Errors raised while setting the name are logged instead of escaping the Snapshot
            // setter.
            SELLAFENUserContext.Logger.LogException(e, null, default(HSLogLevel));
        }
    }
}
