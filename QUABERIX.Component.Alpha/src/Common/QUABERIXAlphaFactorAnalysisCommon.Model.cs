/*
 * Holds the records that Newtonsoft.Json fills from the factor service's JSON. ApiGeneData
 * describes one factor and FactorFolder describes one folder of the category tree.
 * FolderFactorList groups one level's factors and subfolders. BackTestProgress is a plain,
 * unannotated object that reports how far a back test has run, whether it was cancelled or timed
 * out, and an error code with its text. Every JsonProperty uses Required.Default, so a missing or
 * null key raises no error and leaves that member at its default.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace QUABERIX.Component.Alpha.Common
{
    /// <summary>
    /// Mixes fields and properties, and both kinds take part in JSON mapping because each carries a
    /// JsonProperty attribute.
    /// </summary>
    public class ApiGeneData
    {
        [JsonProperty(PropertyName = "factor_id", Required = Required.Default)]
        public string FactorId { get;set; }
        [JsonProperty(PropertyName = "factor_name", Required = Required.Default)]
        public string FactorName {get;set;}
        [JsonProperty(PropertyName = "factor_chi_name", Required = Required.Default)]
        public string FactorChiName {get;set;}
        [JsonProperty(PropertyName = "from_table", Required = Required.Default)]
        public string FactorTable;
        [JsonProperty(PropertyName = "memo" , Required = Required.Default)]
        public string FactorMemo {get;set;}
        [JsonProperty(PropertyName = "factor_frequency" , Required = Required.Default)]
        public string FactorFrequency;
        [JsonProperty(PropertyName = "valuation_criteria" , Required = Required.Default)]
        public string FactorCriteria;
        /// <summary>
        /// The JSON keys for the three category levels begin with a digit, which no C# identifier
        /// can do, so the attribute maps them to Factor1st, Factor2nd and Factor3rd.
        /// </summary>
        [JsonProperty(PropertyName = "1st_level_category" , Required = Required.Default)]
        public string Factor1st;
        [JsonProperty(PropertyName = "2nd_level_category" , Required = Required.Default)]
        public string Factor2nd;
        [JsonProperty(PropertyName = "3rd_level_category" , Required = Required.Default)]
        public string Factor3rd;
        [JsonProperty(PropertyName = "company_id" , Required = Required.Default)]
        public string CompanyID {get;set;}
        [JsonProperty(PropertyName = "company_name" , Required = Required.Default)]
        public  string CompanyName {get;set;}
        [JsonProperty(PropertyName = "data_belong" , Required = Required.Default)]
        public string DataBelong {get;set;}
        [JsonProperty(PropertyName = "start_date" , Required = Required.Default)]
        public string FactorStartDate;
        /// <summary>
        /// FactorStatus and FactorScale are value types, so a missing key leaves them at 0 rather
        /// than null.
        /// </summary>
        [JsonProperty(PropertyName = "factor_status" , Required = Required.Default)]
        public int FactorStatus;
        [JsonProperty(PropertyName = "data_source" , Required = Required.Default)]
        public string FactorDataSource;
        [JsonProperty(PropertyName = "factor_scale" , Required = Required.Default)]
        public float FactorScale;
        [JsonProperty(PropertyName = "factor_unit" , Required = Required.Default)]
        public string FactorUnit;
        [JsonProperty(PropertyName = "end_date" , Required = Required.Default)]
        public string FactorEndDate;	
        /// <summary>
        /// CategoryID ties a factor to the FactorFolder with the same CategoryID.
        /// </summary>
        [JsonProperty(PropertyName = "category_id" , Required = Required.Default)]
        public string CategoryID {get;set;}
    }

    public class FactorFolder
    {
        [JsonProperty(PropertyName = "category_id", Required = Required.Default)]
        public string CategoryID {get;set;}
        [JsonProperty(PropertyName = "category_name", Required = Required.Default)]
        public string CategoryName {get;set;}
        [JsonProperty(PropertyName = "company_id", Required = Required.Default)]
        public string CompanyID {get;set;}
        [JsonProperty(PropertyName = "user_id", Required = Required.Default)]
        public string UserID {get;set;}
        /// <summary>
        /// ParentID links a folder to its parent folder's CategoryID, which is how the tree is
        /// built.
        /// </summary>
        [JsonProperty(PropertyName = "parent_id", Required = Required.Default)]
        public string ParentID {get;set;}
        [JsonProperty(PropertyName = "company_name" , Required = Required.Default)]
        public  string CompanyName {get;set;}
        [JsonProperty(PropertyName = "data_belong" , Required = Required.Default)]
        public string DataBelong {get;set;}
    }

    public class FolderFactorList
    {
        /// <summary>
        /// The "factor" key holds the factors and the "file" key holds the subfolders, and either
        /// list stays null when its key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "factor", Required = Required.Default)]
        public List<ApiGeneData> FactorList {get;set;}
        [JsonProperty(PropertyName = "file", Required = Required.Default)]
        public List<FactorFolder> Folder {get;set;}
    }

    /// <summary>
    /// Starts with no error, ErrorNo 0 and an empty ErrorInfo, and with Cancel and IsTimeOut both
    /// false.
    /// </summary>
    public class BackTestProgress
    {
        public double SpeedOfProgress { get; set; }
        public bool Cancel { get; set; } = false;
        public int ErrorNo { get; set; } = 0;
        public string ErrorInfo { get; set; } = string.Empty;
        public bool IsTimeOut = false;
    }
}
