namespace QUABERIX.Common.Models
{
    public class ThemeChangedMessage
    {
        public string ThemeName { get; set; }
    }
}
