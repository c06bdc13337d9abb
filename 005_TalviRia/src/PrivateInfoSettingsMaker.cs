/*
 * Builds a scan-settings object from a policy record: each flag counts as on only when its value
 * is exactly 1, the file-name list is trimmed with blank names dropped, and the comma-separated
 * extension string becomes a lower-cased list.
 */
using System;
using System.Linq;

namespace TalviRia
{
    public static class PrivateInfoSettingsMaker
    {
        public static GetInfoApi.ScanSetting MakeScanSettings(adjson.PolicyInfo policyInfo)
        {
            var scanSettings = new GetInfoApi.ScanSetting();
            scanSettings.DoThresholdScan = (policyInfo.s0145 == 1);
            scanSettings.ThresholdNum = policyInfo.s0146;
            scanSettings.DoFileNameScan = (policyInfo.s0147 == 1);
            // A null list gives an empty array; for example {" a.txt ", "  "} becomes {"a.txt"}.
            scanSettings.FileNames = (policyInfo.s0148 != null ? 
                policyInfo.s0148.Select(i => {return i.Trim();}).Where(j => {return !String.IsNullOrEmpty(j);}).ToArray() : 
                new string[]{});
            scanSettings.DoQuickScan = (policyInfo.s0149 == 1);
            scanSettings.DoFullScan = (policyInfo.s0150 == 1);
            // Blank entries are kept here, unlike in the file-name list: "PDF, ,docx" becomes
            // "pdf", "", "docx".
            scanSettings.ScanExtensions = String.IsNullOrEmpty(policyInfo.s0165) ? 
                new System.Collections.Generic.List<string>() : 
                policyInfo.s0165.Split(',').Select(i => {return i.Trim().ToLower();}).ToList();

            // 10 * 1024 * 1024 = 10,485,760 bytes, fixed whatever the policy holds.
            scanSettings.MaxFileSize = 10 * 1024 * 1024;

            return scanSettings;
        }
    };
}
