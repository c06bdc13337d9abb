/*
 * Builds the state for a window that compares this program's own file version with the version
 * named in a download list fetched from the update URL. The constructor sets empty defaults first,
 * and only a successful lookup replaces them with the listed version, the newer-version flag and
 * the download entry. The download command does nothing more than ask the bound view to close.
 */
using System;
using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.Windows;
using AutoDailyDevKit;
using System.Reflection;
using NorlaDor;


namespace AutoDaily.ViewModels
{
    public class ConfirmWindowVM : ViewModel
    {
        private string newVersion;
        public string NewVersion
        {
            get { return newVersion; }
            private set
            {
                newVersion = value;
                RaisePropertyChanged("NewVersion");
            }
        }
        public string CurrentVersion
        {
            get 
            {
                // Read from the executing assembly's file metadata on every get, not cached.
                return System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            }
        }

        private bool newVersionExist;
        public bool NewVersionExist
        {
            get { return newVersionExist; }
            private set
            {
                newVersionExist = value;
                RaisePropertyChanged("NewVersionExist");
            }
        }
        /// <summary>
        /// Stays null when the download list lookup fails, so readers must check it.
        /// </summary>
        public DownloadListInfo DownloadListInfo { get; private set; }

        #region DownloadCommand
        private ViewModelCommand _DownloadCommand;

        public ViewModelCommand DownloadCommand
        {
            get
            {
                // Created lazily on first access and reused afterwards, so the view binds to one
                // instance.
                if (_DownloadCommand == null)
                    _DownloadCommand = new ViewModelCommand(Download);
                return _DownloadCommand;
            }
        }

        public void Download()
        {
            this.Messenger.Raise(new WindowActionMessage(WindowAction.Close, "Close"));
        }
        #endregion

        public ConfirmWindowVM()
        {
            NewVersion = "";
            NewVersionExist = false;

            DownloadListInfo value;
            if (CommonFunc.GetInfoFromDownloadList(CommonFunc.GetUrlForUpdate(), out value))
            {
                NewVersion = value.Version;
                // Compared against the running file version, so this is false when the listed
                // version is equal or older.
                NewVersionExist = value.Version.IsNewerVersionThan(CurrentVersion);
                DownloadListInfo = value;
            }
        }

        public void Initialize()
        {
        }
    }
}
