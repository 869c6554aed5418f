/*
 * Holds a pair of settable strings, a key and a value.
 */
using Newtonsoft.Json;

namespace QUABERIX.InformationAdapter.TortaRel
{
    public class HashMac
    {
        public string hash_key { get; set; }

        public string hash_value { get; set; }
    }
}
