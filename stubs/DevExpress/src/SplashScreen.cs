// Stand-in for DevExpress WPF (DevExpress.Xpf.Core): the splash screen contract that the program's splash windows implement.
namespace DevExpress.Xpf.Core
{
    public interface ISplashScreen
    {
        void Progress(double value);
        void CloseSplashScreen();
        void SetProgressState(bool isIndeterminate);
    }
}
