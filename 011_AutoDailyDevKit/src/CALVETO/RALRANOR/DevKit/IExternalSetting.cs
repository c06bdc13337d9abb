/*
 * Declares a read-only, cloneable set of external settings: a file version, an on/off switch,
 * certificate issuer names, an integer update-certificate value and a connection target. It also
 * carries boolean check options, long-valued moratorium periods and intervals, int delay times and
 * a list of antivirus product names. Every member is get-only, so code holding this interface can
 * read the settings but never change them through it.
 */
using System;

namespace CALVETO.RALRANOR.DevKit
{
    public interface IExternalSetting : ICloneable
    {
        string FileVer { get; }
        bool FunctionEnabled { get; }
        string[] UpdateCertIssuers { get; }
        int SendPcInfoCategory { get; }
        bool GetInfosFromSecurityCenter { get; }
        bool CheckIfAVInstalled { get; }
        bool CheckIfAVAutoUpdateOn { get; }
        bool CheckIfAVRealtimeScanOn { get; }
        bool CheckIfWinnyScanInstalled { get; }
        bool CheckIfWinnyScanAutoUpdateOn { get; }
        bool CheckIfWinnyScanRealtimeScanOn { get; }
        bool AlwaysIgnoreIfP2PDetected { get; }
        int UpdateCert { get; }
        string ConnectionTarget { get; }
        long MoratoriumPeriodAVNotInstalled { get; }
        long MoratoriumPeriodAVAutoUpdateOff { get; }
        long MoratoriumPeriodAVReatimeScanOff { get; }
        long MoratoriumPeriodWinnyScanError { get; }
        long CheckValidationInterval { get; }
        long CheckRecoveryInterval { get; }
        long UpdateInterval { get; }
        long StatusReportInterval { get; }
        long RestorePeriodIfP2PDetected { get; }
        long RetryInterval { get; }
        long RetryMaxLimit { get; }
        int WmiCheckingDelayTime { get; }
        int BootRandomDelayTime { get; }

        string[] AntiVirusProductNames { get; }
    }
}
