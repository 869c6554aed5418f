/*
 * Runs a strategy backtest on a background thread and relays what it reports. StartBacktest
 * creates a fresh context, subscribes this engine to its message and debug events, and writes the
 * strategy code to a temporary script. A BacktestJob then starts the context with that script.
 * When Start returns or throws, the job sends final progress and log messages. If the context's
 * result has details, the job copies the last detail's metrics into the strategy and saves it. The
 * first ResultMessage in any message batch becomes Result and is raised as a result event with the
 * strategy attached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace QUABERIX.Engine.BackTesting.Rqalpha
{
    public class RqalphaStrategyEngine : BaseStrategyEngine
    {
        public RqalphaContext Context { get; set; }

        /// <summary>
        /// Set by StartBacktest and used in the final log message to compute elapsed seconds.
        /// </summary>
        private DateTime InitializeTime;
        private StrategyInfo startinfo;
        /// <summary>
        /// Does nothing, but CreateInstance still calls it on each new engine.
        /// </summary>
        public override void Initialize()
        {
          
        }
        private void On_DebugEvent(object o, EventArgs e)
        {
            OnDebugEvent(new DebugMessage(DebugStatus.Running, Context.StrategyWrapper.Path));
        }
        /// <summary>
        /// Forwards every batch first; only the first ResultMessage in a batch is taken. It is
        /// stamped with the started strategy and the current time, then raised.
        /// </summary>
        private void On_MessageEvent(object o, List<IMessage> e)
        {
            OnMessageEvent(e);
            var resultinfo = e.OfType<ResultMessage>().FirstOrDefault();
            if (resultinfo != null)
            {
                Result = resultinfo;
                Result.StrategyInfo = startinfo;
                Result.Time = DateTime.Now;
                OnResultEvent(Result);
            }
        }

        /// <summary>
        /// Starts one backtest on its own thread: a new context runs the strategy's code, written to a
        /// script file, as a back-test, and its messages come back through this engine.
        /// </summary>
        public override void StartBacktest(StrategyInfo strategy)
        {
            IsRunning = true;
            InitializeTime = DateTime.Now;
            startinfo = strategy;
            Context = new RqalphaContext(null);
            // Handlers are attached before the thread starts, so messages sent during Start reach
            // this engine.
            Context.MessageWrapper.MessageEvent += On_MessageEvent;
            Context.DebugEnabled += On_DebugEvent;
            // The script file is named after the context's EngineID, so each context gets its own
            // file. Null content is written as an empty file.
            var path = Path.Combine(Path.GetTempPath(), Context.EngineID + ".py");
            File.WriteAllText(path, strategy.StrategyContent ?? string.Empty);
            var job = new BacktestJob
            {
                engine = this,
                strategy = strategy,
                wrapper = new StrategyWrapper { Path = path, RunType = StrategyWrapper.Type_BackTesting }
            };
            // A background thread does not keep the process alive on its own.
            new Thread(job.RunBacktest) { IsBackground = true, Name = "Rqalpha backtest" }.Start();
        }

        public override void StopBacktest()
        {
            // Uses the Context set by the last StartBacktest, so it needs a backtest to have been
            // started first.
            Context.Stop(false);
        }

        public override  BaseStrategyEngine CreateInstance()
        {
            var strategyEngine = new RqalphaStrategyEngine();
            strategyEngine.Initialize();
            return strategyEngine;
        }

        /// <summary>
        /// Carries the engine, the script wrapper and the strategy to the worker thread.
        /// </summary>
        private sealed class BacktestJob
        {
            public RqalphaStrategyEngine engine;
            public StrategyWrapper wrapper;
            public StrategyInfo strategy;

            internal void RunBacktest()
            {
                try
                {
                    engine.Context.Start(wrapper);
                }
                catch (Exception ex)
                {
                    engine.Context.MessageWrapper.SendMessage(new ErrorMessage(DateTime.Now, ex.Message, ex.StackTrace));
                    // After a failure, an empty ResultMessage is sent so that listeners still
                    // receive a result event.
                    engine.Context.MessageWrapper.SendMessage(new ResultMessage(DateTime.Now));
                }
                var now = DateTime.Now;
                // Progress 1 marks completion. It is sent whether Start returned or threw.
                engine.Context.MessageWrapper.SendMessage(new ProgressMessage(now, 1m));
                // Logs the finish time and the seconds elapsed since InitializeTime. For example,
                // a run started 12.5 s earlier logs 12.5.
                engine.Context.MessageWrapper.SendMessage(new LogMessage(now, string.Format(StringTable.BTk6vZK4cc(3474), now.ToString(StringTable.BTk6vZK4cc(72)), (now - engine.InitializeTime).TotalSeconds)));

                StrategyDetailInfo lastDetail = null;
                var result = engine.Context.MessageWrapper.Result;
                if (result != null && result.Details != null)
                {
                    lastDetail = result.Details.LastOrDefault();
                }
                // Only the last detail is used, as the final metrics. The strategy is left
                // unchanged when there are no details.
                if (lastDetail != null)
                {
                    strategy.BacktestCount += 1;
                    strategy.IndexInfo = new StrategyDetailInfo();
                    strategy.IndexInfo.AlgorithmPeriodReturn = lastDetail.AlgorithmPeriodReturn;
                    strategy.IndexInfo.BenchmarkPeriodReturn = lastDetail.BenchmarkPeriodReturn;
                    strategy.IndexInfo.Alpha = lastDetail.Alpha;
                    strategy.IndexInfo.Beta = lastDetail.Beta;
                    strategy.IndexInfo.MaxDrawdown = lastDetail.MaxDrawdown;
                    StrategyEngineManager.UpdateStrategy(strategy);
                }
                // Cleared last, after the strategy has been updated.
                engine.IsRunning = false;
            }
        }
    }
}
