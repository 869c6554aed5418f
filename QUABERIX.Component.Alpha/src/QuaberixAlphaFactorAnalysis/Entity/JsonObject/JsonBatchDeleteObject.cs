/*
 * Lists the batch ids whose deletion succeeded or failed for one user, each as a single string.
 */
namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity.JsonObject
{
    class JsonBatchDeleteObject
    {
        public string user_id { get; set; }
        public string success_del_batch_id { get; set; }
        public string fail_del_batch_id { get; set; }
    }
}
