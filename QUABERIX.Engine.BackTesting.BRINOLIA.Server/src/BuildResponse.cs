/*
 * Models the reply to a build request. To the inherited error_no/error_info pair it adds an
 * execute id, a file path and a nested backtest object of type BuildData. RemoteAddr has no
 * JsonProperty attribute, so the serializer matches it by its own property name rather than by a
 * snake_case key.
 */
using Newtonsoft.Json;

namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server
{
    public class BuildResponse : CommonResponse
    {
        private string executeId;
        private string filePath;
        private string remoteAddr;
        private BuildData data;

        [JsonProperty("execute_id")]
        public string ExecuteId
        {
            get
            {
                return this.executeId;
            }
            set
            {
                this.executeId = value;
            }
        }

        [JsonProperty("file_path")]
        public string FilePath
        {
            get
            {
                return this.filePath;
            }
            set
            {
                this.filePath = value;
            }
        }

        public string RemoteAddr
        {
            get
            {
                return this.remoteAddr;
            }
            set
            {
                this.remoteAddr = value;
            }
        }

        [JsonProperty("backtest")]
        public BuildData Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
            }
        }
    }
}
