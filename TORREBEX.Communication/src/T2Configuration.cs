namespace TORREBEX.Communication
{
    /// <summary>The [t2sdk] settings of a connection: server list, licence and security level.</summary>
    public class T2Configuration
    {
        public const string Section = "t2sdk";
        private readonly T2Sdk.T2Config config;

        internal T2Configuration(T2Sdk.T2Config config)
        {
            this.config = config;
        }

        /// <summary>"host:port;host:port", optionally prefixed "tcp://".</summary>
        public string Servers { get => Get("servers"); set => Set("servers", value); }
        public string LicenseFile { get => Get("license_file"); set => Set("license_file", value); }
        public string SafeLevel { get => Get("safe_level"); set => Set("safe_level", value); }
        public string CertFile { get => Get("cert_file"); set => Set("cert_file", value); }
        public string CertPwd { get => Get("cert_pwd"); set => Set("cert_pwd", value); }
        public string CommPwd { get => Get("comm_pwd"); set => Set("comm_pwd", value); }
        public string UpdateFilterDir { get => config.GetString("update", "filter_dir", ""); set => config.SetString("update", "filter_dir", value); }

        private string Get(string key) => config.GetString(Section, key, "");
        private void Set(string key, string value) => config.SetString(Section, key, value);
    }
}
