using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AutoDailyDevKit;
using Gardalix.AdminSettings.Properties;
using Gardalix.AdminSettings.ViewModels;
using Livet.Messaging;
using Xunit;

namespace GardalixAdminSettings.Tests
{
    public class AddWhiteListDlgViewModelTests
    {
        [Fact]
        public void TypedSerialIsAddedOnlyAfterTheQuestionAndABlankOneIsRefused()
        {
            var list = new ObservableCollection<FltWhiteListInfo>();
            var vm = new AddWhiteListDlgViewModel { RegisteredDeviceList = list };
            var asked = new List<string>();
            var answer = false;
            var closed = 0;
            vm.Messenger.Raised += (s, e) =>
            {
                var question = e.Message as ConfirmationMessage;
                if (question != null)
                {
                    asked.Add(question.Text);
                    question.Response = answer;
                }
                else if (e.Message.MessageKey == "Close")
                {
                    closed++;
                }
            };

            vm.SerialCode = "  ";
            vm.AddCommand.Execute(null);
            Assert.Equal(new[] { Resources.UiMsgWriteSerialToAdd }, asked);

            vm.SerialCode = "Acme-Stick-0042";
            vm.Comment = "総務";
            vm.AddCommand.Execute(null);
            Assert.Equal(Resources.UiMsgWhiteListProceed, asked.Last());
            Assert.Empty(list);

            answer = true;
            vm.AddCommand.Execute(null);
            Assert.Equal("Acme-Stick-0042", list.Single().Serial);
            Assert.Equal("総務", list.Single().Comment);
            Assert.Equal(1, closed);
        }
    }
}
