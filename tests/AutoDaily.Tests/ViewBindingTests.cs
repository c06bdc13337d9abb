using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using AutoDaily.LogReaderWriter;
using AutoDaily.ViewModels;
using AutoDailyDevKit;
using TalviRia;
using Xunit;

namespace AutoDaily.Tests
{
    /// <summary>
    /// The windows do not run here. Every binding path in each XAML file (ElementName and RelativeSource bindings
    /// aside) and every MethodName of LivetCallMethodAction must name a public member of the types the file shows;
    /// the history rows (ItemInfo) have the names the view models' own code gives them.
    /// </summary>
    public class ViewBindingTests : SettingFolder
    {
        private static readonly Dictionary<string, Type[]> Views = new Dictionary<string, Type[]>
        {
            { "MainWindowEx.xaml", new[] { typeof(MainWindowVM) } },
            { "Views/AdminMessageWindow.xaml", new[] { typeof(TestWindowVM), typeof(AdminMessage) } },
            { "Views/ConfirmWindow.xaml", new[] { typeof(ConfirmWindowVM) } },
            { "Views/DailyReportWindow.xaml", new[] { typeof(DailyReportWindowVM) } },
            { "Views/HistoryWindow.xaml", new[] { typeof(PrinterHistoryVM), typeof(UsbHistoryVM), typeof(MailHistoryVM), typeof(ItemInfo) } },
            { "Views/SettingsWindow.xaml", new[] { typeof(SettingsWindowVM), typeof(MailVM), typeof(MailReportSettingsVM), typeof(DestAddress),
                typeof(TitleVM), typeof(TitleTemplateVM), typeof(PrinterVM), typeof(WatermarkPrintInfo), typeof(StringListVM), typeof(OthersVM) } },
            { "Views/TestMailLogWindow.xaml", new[] { typeof(TestMailLogWindowVM) } },
            { "Views/TooltipWindow.xaml", new[] { typeof(TooltipVM) } },
            { "Views/UpdateWindow.xaml", new[] { typeof(UpdateWindowVM) } },
        };

        [Fact]
        public void EveryBindingPathNamesAMemberOfItsViewModels()
        {
            var src = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(src.FullName, "014_AutoDaily")))
            {
                src = src.Parent;
            }
            var root = Path.Combine(src.FullName, "014_AutoDaily", "src");
            var files = Directory.GetFiles(root, "*.xaml", SearchOption.AllDirectories)
                .Select(f => f.Substring(root.Length + 1).Replace('\\', '/')).Where(f => f != "App.xaml");
            Assert.Equal(Views.Keys.OrderBy(f => f), files.OrderBy(f => f));

            var unknown = new List<string>();
            foreach (var view in Views)
            {
                var names = new HashSet<string>(view.Value.SelectMany(t => t.GetMembers(BindingFlags.Public | BindingFlags.Instance)).Select(m => m.Name));
                if (view.Value.Contains(typeof(ItemInfo)))
                {
                    names.UnionWith(HistoryRowNames());
                }
                var xaml = File.ReadAllText(Path.Combine(root, view.Key));
                var paths = Regex.Matches(xaml, @"\{Binding\s+(?:Path=)?([\w.\[\]]+)([^}]*)\}").Cast<Match>()
                    .Where(m => !m.Groups[2].Value.Contains("ElementName") && !m.Groups[2].Value.Contains("RelativeSource"))
                    .SelectMany(m => Regex.Replace(m.Groups[1].Value, @"\[\d+\]", "").Split('.'))
                    .Concat(Regex.Matches(xaml, "MethodName=\"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
                unknown.AddRange(paths.Where(p => !names.Contains(p)).Select(p => view.Key + ": " + p));
            }
            Assert.Empty(unknown);
        }

        private static IEnumerable<string> HistoryRowNames()
        {
            var rows = new List<ItemInfo>
            {
                ToDynamic(new PrinterHistoryVM(), new PrintOperationInfoEx()),
                ToDynamic(new UsbHistoryVM(), new UsbOperationInfo()),
            };
            MailLogReaderWriter.Write(DateTime.Now, EnumReportType.DAILY, "sent");
            MailLogReaderWriter.Read(rows.Add);
            return rows.SelectMany(r => r.GetDynamicMemberNames());
        }

        private static ItemInfo ToDynamic(object viewModel, object info)
        {
            return (ItemInfo)viewModel.GetType().GetMethod("ToDynamic", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, new[] { info });
        }
    }
}
