/*
 * Reports the progress of one batch for one user as a float.
 */
namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity.JsonObject
{
    public class JsonProgressObject
    {
        public string user_id { get; set; }
        public string batch_id { get; set; }
        public float progress { get; set; }
    }
}
