/*
 * Loads and saves the back-test price-adjustment modes through the quantization API, holding them
 * in one static settings object. A query reads the "basic.get" record and replaces the mode list
 * from its JSON. A save serializes the current list into the same shape and writes it back under
 * that key, returning a message on failure rather than throwing.
 */
namespace Bribebex.PTrade.Quantization.Services
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using Bribebex.PTrade.Core;

    using QuantizationStatic = Bribebex.PTrade.Quantization.QuantizationStatic;
    using Bribebex.PTrade.Core.Quantization.Models;
    using Bribebex.PTrade.Quantization.Models;

    public static class WQuantBackTestSettingService
    {
        /// <summary>
        /// Shared by the query, the save and any view model; whatever list it holds is what the
        /// next save sends.
        /// </summary>
        public static WQuantBackTestSettingInfo wQuantBackTestSettingInfo = new WQuantBackTestSettingInfo();

        /// <summary>
        /// 查询回测设置信息
        /// </summary>
        public static void QueryWQuantBackTestSettingInfos()
        {
            Models.QuantizationApiResult<string> result = QuantizationStatic.GetApi().WQuantQuery("basic.get", "basic.get", null);

            // On a non-zero error code the list is left as it was, so values from an earlier query
            // survive a failed one.
            if (result.ErrorNo == 0)
            {
                try
                {
                    WQuantCommonParamsInfo wQuantCommonParamsInfo = JsonConvert.DeserializeObject<WQuantCommonParamsInfo>(result.Result);

                    if (wQuantCommonParamsInfo != null)
                    {
                        wQuantBackTestSettingInfo.FqTypeInfos = wQuantCommonParamsInfo.fq_type;
                    }
                }
                catch (Exception exp)
                {
                    // A malformed body resets the modes to an empty list, which makes a later save
                    // refuse with the empty-mode message.
                    wQuantBackTestSettingInfo.FqTypeInfos = new List<WQuantFQTypeInfo>();

                    TORREBEX.WPF.Core.UcfContext.LogException(exp);
                }
            }
        }

        /// <summary>
        /// 保存回测设置信息
        /// </summary>
        public static string SaveWQuantBackTestSettingInfos()
        {
            // An empty return means the save succeeded; any other value is a message for the user.
            string errorMsg = string.Empty;

            // 判断回测设置信息是否为空
            if (wQuantBackTestSettingInfo.FqTypeInfos == null || wQuantBackTestSettingInfo.FqTypeInfos.Count == 0)
            {
                errorMsg = PTrade.Quantization.Properties.Resources.QM_WQuantFQTypeIsEmpty;
                TORREBEX.WPF.Core.UcfContext.LogInfo(string.Format("[保存回测设置]:{0}", errorMsg), PTrade.Quantization.Properties.Resources.UCFLogMedelNameSimple);
                return errorMsg;
            }

            // Wraps the list in the same shape the query deserializes, so a saved setting comes
            // back unchanged through QueryWQuantBackTestSettingInfos.
            WQuantCommonParamsInfo newPra = new WQuantCommonParamsInfo
            {
                fq_type = wQuantBackTestSettingInfo.FqTypeInfos
            };

            string strPra = JsonConvert.SerializeObject(newPra);

            // 修改
            Models.QuantizationApiResult result = QuantizationStatic.GetApi().WQuantModify("basic.get", strPra);

            if (result.ErrorNo != 0)
            {
                errorMsg = string.Format(PTrade.Quantization.Properties.Resources.QM_SaveQuantitativeOperationsFailed, result.ErrorInfo);
                TORREBEX.WPF.Core.UcfContext.LogInfo(string.Format("[保存回测设置]:{0}", errorMsg), PTrade.Quantization.Properties.Resources.UCFLogMedelNameSimple);
            }

            return errorMsg;
        }
    }
}
