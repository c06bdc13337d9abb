/*
 * Builds a fixed sample week of work times and application usage without reading any stored data.
 * The constructor fills the inherited WorkInfoList and WindowWorkInfoList, then derives the total
 * from the window list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AutoDailyStorage
{
    public class DummyWeeklyInfo : WeeklyInfo
    {
        public DummyWeeklyInfo()
        {
            // The base day is a Sunday. AddDays(1) to AddDays(5) give Monday 29 June to Friday 3
            // July, each running 9:30 to 18:00. Slots 0 and 6 keep the default DateTime and zero.
            var s = new DateTime(2015, 6, 28, 9, 30, 0);
            var e = new DateTime(2015, 6, 28, 18, 0, 0);

            // 作業時間情報
            WorkInfoList = new List<WorkInfo>()
            {
                new WorkInfo() { StartTime = new DateTime(), EndTime = new DateTime(), SumOfManipulationTime = 0},
                new WorkInfo() { StartTime = s.AddDays(1), EndTime = e.AddDays(1), SumOfManipulationTime = 60 },
                new WorkInfo() { StartTime = s.AddDays(2), EndTime = e.AddDays(2), SumOfManipulationTime = 60 },
                new WorkInfo() { StartTime = s.AddDays(3), EndTime = e.AddDays(3), SumOfManipulationTime = 60 },
                new WorkInfo() { StartTime = s.AddDays(4), EndTime = e.AddDays(4), SumOfManipulationTime = 60},
                new WorkInfo() { StartTime = s.AddDays(5), EndTime = e.AddDays(5), SumOfManipulationTime = 60 },
                new WorkInfo() { StartTime = new DateTime(), EndTime = new DateTime(), SumOfManipulationTime = 0},
            };

            // アプリケーション使用状況
            WindowWorkInfoList = new List<WindowWorkInfo>
            {
                new WindowWorkInfo {WindowTitle = "chrome", SumOfManipulationTime = 5},
                new WindowWorkInfo {WindowTitle = "firefox", SumOfManipulationTime = 10},
            };

            // The total is 5 + 10 = 15, taken from window usage only and not from the 5 × 60 = 300
            // minutes in WorkInfoList.
            SumOfManipulationTime = WindowWorkInfoList.Sum(x => x.SumOfManipulationTime);
        }
    }
}
