/*
 * One wizard step. It knows its IWizzard, its name and whether it is current, and supports show,
 * validate, submit and cancel.
 */
namespace Bribebex.PTrade.Core
{
    public interface IStep
    {
        IWizzard Wizzard { get; set; }
        string StepName { get; set; }
        bool IsCurrent { get; set; }
        void Show();
        void Cancel();
        void Submit();
        bool Valid();
    }
}
