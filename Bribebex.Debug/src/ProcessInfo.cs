/*
 * Id, name and window title of the recording process, filled by Record.
 */
namespace Bribebex.Debug
{
    [System.Serializable]
    public class ProcessInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
    }
}
