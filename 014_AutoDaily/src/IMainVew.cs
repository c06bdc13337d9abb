namespace AutoDaily
{
    public interface IMainVew
    {
        void ShowBalloonTip();
        void ShowCustomBalloonTip(string message);
        void ShowApp();
        void ExitApp();
        void ShowConfirmWindow();
        void ShowUpdateWindow();
    }
}
