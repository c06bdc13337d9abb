/*
 * An empty view model with no state or commands, whose constructor and Initialize do nothing.
 */
using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.Windows;
using AutoDailyDevKit;
using MailSend;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;


namespace AutoDaily.ViewModels
{
    public class TooltipVM : ViewModel
    {
        public TooltipVM()
        {
        }

        public void Initialize()
        {
        }
    }
}
