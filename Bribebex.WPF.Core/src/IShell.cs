namespace Bribebex.WPF.Core {
    /// <summary>
    /// The main window that a successful login opens, by the contract name of its trade style.
    /// </summary>
    public interface IShell {
    }
}
