/*
 * Contract for records carrying a settable OperationDateTime and integer ManagerSent.
 */
using System;

namespace AutoDailyDevKit
{
    using CALVETO.RALRANOR.DevKit;

    public interface IStorageTable
    {
        System.DateTime OperationDateTime { get; set; }

        int ManagerSent { get; set; }
    }
}
