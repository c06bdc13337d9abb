/*
 * Sends the daily report by mail. The user's text is bound to Comment, and SubmitDailyReport
 * builds the subject from the user's daily title template and the current time, caps the comment's
 * length, and passes everything to MailSendWrapper.SendAsync with the storage reader kept in the
 * application properties. InProgress and Message raise change notifications for the view. Both are
 * set before sending and reset in the completion callback, or at once if SendAsync returns false.
 */
using System;
using System.Windows;
using System.Windows.Input;
using NorlaDor;

namespace AutoDaily.ViewModels
{
    public class DailyReportWindowVM : NotifyPropertyChangedBase
    {
        private bool inProgress;
        public AutoDaily.Views.IView View { get; set; }
        public bool InProgress
        {
            get { return this.inProgress; }
            set
            {
                this.inProgress = value;
                this.NotifyPropertyChanged(nameof(this.InProgress));
            }
        }

        public string Comment { get; set; }

        private string message;
        public string Message
        {
            get { return this.message; }
            set
            {
                this.message = value;
                this.NotifyPropertyChanged(nameof(this.Message));
            }
        }
        
        public DailyReportWindowVM()
        {
            this.Comment = "";
            this.Message = "";
            this.InProgress = false;
            
            this.SubmitDailyReport = new RelayCommand((arg) =>
            {
                // Set before the send starts so the busy state covers the whole call; both outcome
                // paths below set it back to false.
                this.InProgress = true;
                this.Message = Properties.Resources.UiTextSubmittingMail;

                string subject = CommonFunc.ReplaceTitleTemplate(GlobalSettings.User.TitleTemplate[(int)EnumReportType.DAILY], DateTime.Now);
                var storageManager = (AutoDailyStorage.IInfoReader)App.Current.Properties["StorageManager"];

                string comment = this.Comment;
                // Caps the comment at 1024 characters: a 1500-character text keeps its first 1021
                // characters plus "...", giving exactly 1024.
                if (comment.Length > 1024)
                {
                    comment = comment.Substring(0, 1021) + "...";
                }
                if (!MailSendWrapper.SendAsync(new SendReportInfo()
                {
                    Type = EnumReportType.DAILY,
                    Target = DateTime.Now,
                    Subject = subject,
                    Comment = comment,
                    AttachedFileContent = "",
                }, storageManager, new SmtpInfoCreator(), ((success) =>
                 {
                     // Only a successful send records the sent comment and its time on the user
                     // settings; a failure leaves them unchanged.
                     if (success)
                     {
                         this.Message = Properties.Resources.UiTextMailSubmitted;
                         var user = GlobalSettings.User;
                         user.Comment = comment;
                         user.CommentDateTime = DateTime.Now;
                     }
                     else
                     {
                         this.Message = Properties.Resources.UiTextMailSubmitFailed;
                     }
                     this.InProgress = false;
                 })))
                {
                    // A false return is treated as an immediate failure, so the message and busy
                    // flag are reset here without waiting for the callback.
                    this.Message = Properties.Resources.UiTextMailSubmitFailed;
                    this.InProgress = false;
                }
            });
        }

        public ICommand SubmitDailyReport { get; set; }
    }
}
