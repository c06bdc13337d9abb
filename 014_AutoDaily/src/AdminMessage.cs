/*
 * Keeps one notification message both as a LINQ to SQL mapped row and as a bindable view model.
 * The ConfirmMessage command reports the read state to the server on a background task. When the
 * server returns 0, it marks the message confirmed in memory and then in local storage through
 * AdminMessageStorageManager. Create builds an instance from stored values.
 */
using System;
using System.Windows.Input;
using NorlaDor;	//RelayCommand, NotifyPropertyChangedBase
using AutoDailyDevKit;
using System.Data.Linq.Mapping;
using AutoDaily.StorageManager;
using System.Threading.Tasks;

namespace AutoDaily
{
	// 管理者通知メッセージ
	[Table(Name = "AdminMessage")]
	public class AdminMessage : NotifyPropertyChangedBase, IStorageTable
	{
		/// <summary>ID : メッセージID</summary>
		[Column(Name = "id", CanBeNull = false, DbType = "BIGINT")]
		public long Id { get; set; }
		/// <summary>OperationDateTime : メッセージ受信日時</summary>
		[Column(Name = "dateTimeReceived", CanBeNull = false, DbType = "DATETIME")]
		public DateTime OperationDateTime { get; set; }
		/// <summary>Title : タイトル(件名)</summary>
		[Column(Name = "title", CanBeNull = false, DbType = "TEXT")]
		public string Title { get; set; }
		/// <summary>Message : 詳細(メッセージ本文)</summary>
		[Column(Name = "message", CanBeNull = false, DbType = "TEXT")]
		public string Message { get; set; }
		/// <summary>MessageConfirmed : メッセージの確認状態(true=確認済み、false=未確認)</summary>
		[Column(Name = "messageConfirmed", CanBeNull = false, DbType = "BIT")]
		bool messageConfirmed;
		/// <summary>
		/// Raises change notification on every set, even when the value is unchanged, so bound
		/// views refresh once the command marks the message.
		/// </summary>
		public bool MessageConfirmed
		{
			get { return messageConfirmed; }
			set
			{
				messageConfirmed = value;
				NotifyPropertyChanged("MessageConfirmed");
			}
		}

		DateTime dateTimeConfirmed;
		/// <summary>DateTimeConfirmed : メッセージ確認日時</summary>
		[Column(Name = "dateTimeConfirmed", CanBeNull = false, DbType = "DATETIME")]
		public DateTime DateTimeConfirmed
		{
			get { return dateTimeConfirmed; }
			set
			{
				dateTimeConfirmed = value;
				NotifyPropertyChanged("DateTimeConfirmed");
			}
		}
		/// <summary>FileUrl : 管理者が添付したファイルのURL</summary>
		[Column(Name = "fileUrl", CanBeNull = false, DbType = "TEXT")]
		public string FileUrl { get; set; }
		/// <summary>FileName : 管理者が添付したファイルの名前</summary>
		[Column(Name = "fileName", CanBeNull = false, DbType = "TEXT")]
		public string FileName { get; set; }
		/// <summary>
		/// Computed on each read and has no column, so it is never stored and raises no change
		/// notification; true only when FileUrl passes StringUtility.IsUrl and FileName is
		/// non-empty.
		/// </summary>
		public bool FileAttached
		{
			get{ return StringUtility.IsUrl(FileUrl) && !String.IsNullOrEmpty(FileName); }
		}
		
		/// <summary>Sender : 送信者のメールアドレス</summary>
		[Column(Name = "sender", CanBeNull = false, DbType = "TEXT")]
		public string Sender { get; set; }

		/// <summary>管理者から送信された通知メッセージか否か</summary>
		[Column(Name = "managerSent", DbType = "INT")]
		public int ManagerSent { get; set; }

		/// <summary>
		/// [命令] 受信メッセージのマーク
		/// </summary>
		public ICommand ConfirmMessage { get; private set; }
		public ICommand DownloadFile { get; private set; }

        public AdminMessage()
        {
			//-------------------------------------------------------------------
			//All Commands
			//-------------------------------------------------------------------
			ConfirmMessage = new RelayCommand(arg =>
			{
				// The command parameter is cast to AdminMessage, so binding any other type throws
				// here; only its Id is read.
				var msgId = ((AdminMessage)arg).Id;
				// The server call runs as a task that is not awaited, so the command returns at
				// once.
				var task = Task.Factory.StartNew(() =>
				{
					var retVal = CommandsToAutoDailyServer.Commands.UpdateMsgFlag(CommonFunc.GetClientConnectionUrl(), CommonFunc.AccountId, CommonFunc.GetClientKey(), msgId);
					AutoDailyLogger.Log.Info(string.Format("UpdateMsgFlag() ret:{0}", retVal));
					// Every return code reaches SetPeriodExpired before the success check, not
					// only success.
					CommonFunc.SetPeriodExpired(retVal);

					// Only 0 counts as success; any other code leaves the confirmed state and
					// local storage unchanged.
					if (retVal == 0)
					{
						// The time is set first and read back below, so storage gets the same time
						// the view shows; these setters raise PropertyChanged from the task's
						// thread.
						DateTimeConfirmed = DateTime.Now;
						MessageConfirmed = true;

						//Record the confirmation in local storage
						var dataManager = Singleton<AdminMessageStorageManager>.Instance;
						// Local storage changes only after the server has accepted the update.
						dataManager.Confirmed(msgId, DateTimeConfirmed);
					}
				});
			});
        }

		/// <summary>
		/// The confirmed flag and time go through their notifying setters, and each instance builds
		/// its own ConfirmMessage command in the constructor; ManagerSent is not set, so it stays
		/// 0.
		/// </summary>
		public static AdminMessage Create(long id, DateTime dateTimeReceived, string title, string message, bool messageConfirmed, DateTime dateTimeConfirmed, string fileUrl, string fileName, string sender)
        {
			var adminMessage = new AdminMessage
			{
				Id = id,
				OperationDateTime = dateTimeReceived,
				Title = title,
				Message = message,
				MessageConfirmed = messageConfirmed,
				DateTimeConfirmed = dateTimeConfirmed,
				FileUrl = fileUrl,
				FileName = fileName,
				Sender = sender
			};

			return adminMessage;
        }
    }
}
