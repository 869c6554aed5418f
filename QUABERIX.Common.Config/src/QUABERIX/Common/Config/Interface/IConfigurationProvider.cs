/*
 * Declares a contract for a configuration store with a section name, an encryption key, typed
 * reads and writes by key, and an existence check.
 */
namespace QUABERIX.Common.Config.Interface
{
    public interface IConfigurationProvider
    {
        string ConfigurationSection { get; set; }

        string EncryptionKey { get; set; }

        void Initialize();

        void Encrypt(string value);

        void Decrypt(string value);

        T GetConfig<T>(string key);

        void SetConfig<T>(string key, T value);

        bool IsConfigExist(string key);
    }
}
