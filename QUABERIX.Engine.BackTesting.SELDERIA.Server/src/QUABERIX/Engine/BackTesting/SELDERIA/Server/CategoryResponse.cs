/*
 * Response shapes for factor categories: a list or a single FactorCategory next to the error
 * fields inherited from CommonResponse. FactorCategory maps the server's parent_id, category_id
 * and category_name keys onto IStrategyDirectory.
 */
using System;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    public class CategoryListResponse : CommonResponse
    {
        [Newtonsoft.Json.JsonPropertyAttribute("category_list")]
        public FactorCategory[] Categories { get; set; }
    }

    public class CategoryResponse : CommonResponse
    {
        [Newtonsoft.Json.JsonPropertyAttribute("category")]
        public FactorCategory Category { get; set; }
    }

    public class FactorCategory : IStrategyDirectory
    {
        [Newtonsoft.Json.JsonProperty("parent_id")]
        public String ParentDirectoryId { get; set; }

        [Newtonsoft.Json.JsonProperty("category_id")]
        public String DirectoryId { get; set; }


        [Newtonsoft.Json.JsonProperty("category_name")]
        public string DirectoryName { get; set; }

        /// <summary>
        /// Has no JsonProperty, so Newtonsoft matches it by its own name.
        /// </summary>
        public bool Readonly { get; set; }
    }

}
