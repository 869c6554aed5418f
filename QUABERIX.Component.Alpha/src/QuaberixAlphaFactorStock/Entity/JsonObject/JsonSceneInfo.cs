/*
 * Data classes for saved scenarios: a wrapper list under scene_list whose entries pair an ID and a
 * name with start and end dates, kept as strings, and a memo.
 */
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.JsonObject
{
    /// <summary>
    /// 每个方案
    /// </summary>
    public class JsonSceneInfo
    {
        public string scene_id { get; set; }
        public string scene_name { get; set; }

        public string start_date { get; set; }

        public string end_date { get; set; }

        public string memo { get; set; }
    }

    /// <summary>
    /// js系统保存各参数信息
    /// </summary>
    public class JsonSceneInfoList
    {
        public List<JsonSceneInfo> scene_list { get; set; }
    }
}
