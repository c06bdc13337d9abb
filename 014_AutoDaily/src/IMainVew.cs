/*
 * Calls the main view offers: balloon tips, show or exit, confirm and update windows, and mail
 * failure notices.
 */
namespace AutoDaily
{
    public interface IMainVew
    {
        void ShowBalloonTip();
        void ShowCustomBalloonTip(string message);
        void ShowApp();
        void ExitApp();
        void ShowConfirmWindow(ViewModels.ConfirmWindowVM confirm);
        void ShowUpdateWindow();
        void ShowMailSubmitFailed(EnumReportType type);
    }
}
