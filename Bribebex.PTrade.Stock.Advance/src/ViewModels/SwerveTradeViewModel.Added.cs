namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class SwerveTradeViewModel
    {
        /// <summary>
        /// Log locations of the swerve-trade screen's own log lines (the program writes them; each
        /// is its own name).
        /// </summary>
        private const string ALGORITHMS = "ALGORITHMS";

        private const string ALGORITHM = "ALGORITHM";
    }
}
