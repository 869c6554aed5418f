using Newtonsoft.Json;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity.JsonObject;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Service;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xunit;

namespace PTrade.Tests.Alpha
{
    /// <summary>The factor analysis requests as the session sends them, answered by the stand-in.</summary>
    [Collection("Alpha")]
    public class FactorAnalysisSessionTests
    {
        public FactorAnalysisSessionTests()
        {
            // Before any method that names the session is compiled: the session reads its settings
            // when its type is first touched.
            Assert.NotNull(AlphaStandIn.Server);
        }

        private static FactorAnalysisSession Session()
        {
            var session = FactorAnalysisSession.Session;
            session.Login("tester", "tester", "c1");
            return session;
        }

        private static FactorAnalysisTestModel Model(string id) => new FactorAnalysisTestModel
        {
            Id = id, Name = "动量测试", FactorID = "5001", FactorSort = "0", StockPoolID = "000300",
            StartTime = new DateTime(2020, 1, 2), EndTime = new DateTime(2020, 12, 31), IsStFilter = true,
        };

        private static Result<T> Reply<T>(Response response)
        {
            Assert.Equal(HttpStatusCode.OK, response.Status);
            return JsonConvert.DeserializeObject<Result<T>>(response.Content);
        }

        [Fact]
        public void AnAnalysisStartsAndItsHistoryComesBack()
        {
            var session = Session();

            var started = Reply<JsonStartDataObject>(session.Start(Model(null)));
            Assert.False(started.HasError, started.ErrorInfo);
            Assert.Equal("tester", started.Data.user_id);
            var model = Model(started.Data.batch_id);
            var progress = Reply<JsonProgressObject>(session.GroupProgressQuery(model));
            Assert.Equal(1f, progress.Data.progress);

            var history = Reply<List<JsonFactorAnalysisObject>>(session.HistroyFactorAnalysisQuery());
            var stored = history.Data.Single(h => h.batch_id == model.Id);
            Assert.Equal("动量测试", stored.analysis_name);
            Assert.Equal("20200102", stored.start_date);
            Assert.Equal("1", stored.st_filter);
            Assert.Equal("0", stored.favorite_status);

            Assert.False(Reply<Dictionary<string, string>>(session.AnalysisFavorite(model)).HasError);
            var favorites = Reply<List<JsonFactorAnalysisObject>>(session.FavoriteQuery());
            Assert.Contains(favorites.Data, f => f.batch_id == model.Id);

            var deleted = Reply<JsonBatchDeleteObject>(session.HistroyFactorAnalysisDelete(new List<FactorAnalysisTestModel> { model }));
            Assert.Equal(model.Id, deleted.Data.success_del_batch_id);
            Assert.DoesNotContain(Reply<List<JsonFactorAnalysisObject>>(session.HistroyFactorAnalysisQuery()).Data, h => h.batch_id == model.Id);
        }

        [Fact]
        public void TheIndustryStatisticsOfABatchHoldNoRowsTheReplyLacks()
        {
            var session = Session();
            var started = Reply<JsonStartDataObject>(session.Start(Model(null)));
            // The service's own field builds a logged-in desktop context; this method reads only the session.
            var service = (FactorAnalysisService)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(FactorAnalysisService));

            var industry = service.GetIndustryTestResult(Model(started.Data.batch_id)).Result;

            Assert.False(industry.HasError, industry.ErrorInfo);
            // The stand-in holds no industry rows for the batch.
            Assert.Empty(industry.Data);
        }

        [Fact]
        public void ARequestForAnUnknownBatchGetsAnErrorReply()
        {
            var session = Session();

            var progress = Reply<JsonProgressObject>(session.GroupProgressQuery(Model("missing")));
            Assert.True(progress.HasError);
            Assert.Equal("no such batch: missing", progress.ErrorInfo);

            var stop = Reply<Dictionary<string, string>>(session.Stop(Model("missing")));
            Assert.True(stop.HasError);
        }

        [Fact]
        public void AServerErrorStatusComesBackWithItsBody()
        {
            // A listener of its own on a free port (the unstarted stand-in picks one) answers 500.
            var listener = new HttpListener();
            string root = new AlphaServer.AlphaStandInServer().Host;
            listener.Prefixes.Add(root);
            listener.Start();
            try
            {
                listener.BeginGetContext(r =>
                {
                    var context = listener.EndGetContext(r);
                    byte[] body = System.Text.Encoding.UTF8.GetBytes("busy");
                    context.Response.StatusCode = 500;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }, null);

                var response = new Request { Domain = root, Resource = "factor/start" }.GetResponse();

                Assert.Equal(HttpStatusCode.InternalServerError, response.Status);
                Assert.Equal("busy", response.Content);
            }
            finally
            {
                listener.Close();
            }
        }
    }
}
