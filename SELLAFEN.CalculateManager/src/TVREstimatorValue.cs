/*
 * Computes a rolling value over a window of Length inputs: each input also goes to MAIN, and once
 * the window is full the result is the mean squared distance of the window's values from MAIN's
 * value. The first full window is summed directly. Later windows are updated from the previous
 * result, the change in MAIN's value and the values entering and leaving. Update replaces the
 * newest input and its result, and ClearValueList trims stored results while keeping the running
 * state.
 */
using System.Collections.Generic;
using System.Linq;

namespace SELLAFEN.CalculateManager {
        public class TVREstimatorValue<T> : CalcValueBase<T> where T : struct {
                /// <summary>
                /// Gets every value added or updated here, built with the same Length.
                /// </summary>
                AvgstimatorValue<T> MAIN = null;
                int lengthValue = 0;
                /// <summary>
                /// Holds the current window; Add briefly grows it to Length + 1 before dropping the
                /// oldest entry.
                /// </summary>
                List<T> baseValueList = new List<T>();
                /// <summary>
                /// Gets one entry per Add once the window is full.
                /// </summary>
                List<T> rsl = new List<T>();
                /// <summary>
                /// Running result carried between calls; the incremental formula reads it as the
                /// previous window's result.
                /// </summary>
                dynamic temporaryValue = 0;
                object ma_value = 0;

                public TVREstimatorValue(int Length) {
                        // 设置长度
                        lengthValue = Length;
                        MAIN = new AvgstimatorValue<T>(Length);
                }

                /// <summary>
                /// 添加数值
                /// </summary>
                /// <param name="value">数值</param>
                public override void Add(T value) {
                        // 新增值
                        T thisValue = value;
                        // 计算MA之后的上一个值
                        dynamic before_MAvalue = MAIN.LastValue;
                        // 计算MA均线
                        MAIN.Add(value);
                        // 取得计算后的MA值
                        dynamic afterMavalue = MAIN.LastValue;
                        // 加入序列
                        baseValueList.Add(thisValue);
                        // 如果长度小于回溯长度
                        if (baseValueList.Count < lengthValue) {
                        } else if (baseValueList.Count == lengthValue) {
                                // 暂时设置
                                dynamic temporary_value = default(T);
                                // 计数
                                baseValueList.ForEach(bv => temporary_value += (afterMavalue - bv) * (afterMavalue - bv));
                                // 计算temporary_value
                                temporaryValue = temporary_value / lengthValue;
                                // First full window: squared distances from MAIN's new value are
                                // summed and divided by Length, e.g. Length 2, values 1 and 3,
                                // MAIN reporting 2 gives (1 + 1) / 2 = 1.
                                LastValue = temporaryValue;
                                rsl.Add(LastValue);
                        } else {
                                // 获取最先入队列的值
                                T start = baseValueList[0];
                                // 进行计算
                                temporaryValue = (lengthValue * temporaryValue + lengthValue * (afterMavalue - before_MAvalue) * (afterMavalue - before_MAvalue) + (afterMavalue - thisValue) * (afterMavalue - thisValue) - (afterMavalue - start) * (afterMavalue - start)) / lengthValue;
                                // Past the first window the sum is not redone: Length times the
                                // squared change in MAIN's value is added, the new value's squared
                                // distance added, the oldest value's subtracted, and all divided
                                // by Length.
                                LastValue = temporaryValue;
                                // Dropped only after the formula has read it, restoring the window
                                // to Length entries.
                                baseValueList.RemoveAt(0);
                                rsl.Add(LastValue);
                        }
                }

                /// <summary>
                /// 取得价格
                /// </summary>
                /// <returns></returns>
                public override List<T> GetValueList() {
                        // Returns the internal list itself, so callers see later changes to it.
                        return rsl;
                }

                /// <summary>
                /// 添加数值
                /// </summary>
                /// <param name="list">数值列表</param>
                public override void Add(List<T> list) {
                        foreach (T temp in list) {
                                Add(temp);
                        }
                }

                /// <summary>
                /// Replaces the most recent input instead of appending one.
                /// </summary>
                public override void Update(T value) {
                        // 新增值
                        dynamic thisValue = value;
                        // 计算MA之后的上一个值
                        dynamic before_MAvalue = MAIN.LastValue;
                        // 重置MA均线
                        MAIN.Update(value);

                        // 如果长度小于回溯长度
                        if (baseValueList.Count < lengthValue) {
                                // 替换数据
                                baseValueList.RemoveAt(baseValueList.Count - 1);
                                // No result exists yet, so only the stored newest value is
                                // swapped.
                                baseValueList.Add(thisValue);
                        } else {
                                // 取得最后一个值
                                var toMove = baseValueList.Last();
                                // 移出最后一个值
                                baseValueList.RemoveAt(baseValueList.Count - 1);
                                // The replaced value acts as the outgoing value in the same
                                // formula, and the last result is removed so the recomputed one
                                // takes its place.
                                baseValueList.Add(thisValue);
                                //多算一条
                                rsl.RemoveAt(rsl.Count - 1);
                                // 取得计算后的MA值
                                dynamic afterMavalue = MAIN.LastValue;
                                // 进行计算
                                temporaryValue = (lengthValue * temporaryValue + lengthValue * (afterMavalue - before_MAvalue) * (afterMavalue - before_MAvalue) + (afterMavalue - thisValue) * (afterMavalue - thisValue) - (afterMavalue - toMove) * (afterMavalue - toMove)) / lengthValue;
                                LastValue = temporaryValue;
                                rsl.Add(LastValue);
                        }
                }

                /// <summary>
                /// Keeps the window and running value, so later Add calls continue the series; only
                /// MAIN's list and the results are cleared.
                /// </summary>
                public override void ClearValueList() {
                        MAIN.ClearValueList();
                        rsl.Clear();
                        // The latest result is kept as the list's only entry.
                        rsl.Add(LastValue);
                }
        }
}
