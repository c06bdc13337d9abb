namespace AutoDaily.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager のインスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AutoDaily.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースに対
        ///   して、現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string UiMsgApplicationChangeAfterReboot {
            get {
                return ResourceManager.GetString("UiMsgApplicationChangeAfterReboot", resourceCulture);
            }
        }
        
        public static string UiMsgAttemptInstalling {
            get {
                return ResourceManager.GetString("UiMsgAttemptInstalling", resourceCulture);
            }
        }
        
        public static string UiMsgCantAccessManagerOverThreeDays {
            get {
                return ResourceManager.GetString("UiMsgCantAccessManagerOverThreeDays", resourceCulture);
            }
        }
        
        public static string UiMsgCantShowOver {
            get {
                return ResourceManager.GetString("UiMsgCantShowOver", resourceCulture);
            }
        }
        
        public static string UiMsgCantUpdatePolicyForSomeReason {
            get {
                return ResourceManager.GetString("UiMsgCantUpdatePolicyForSomeReason", resourceCulture);
            }
        }
        
        public static string UiMsgCheckExAntimalwareSettings {
            get {
                return ResourceManager.GetString("UiMsgCheckExAntimalwareSettings", resourceCulture);
            }
        }
        
        public static string UiMsgConfirmDeletion {
            get {
                return ResourceManager.GetString("UiMsgConfirmDeletion", resourceCulture);
            }
        }
        
        public static string UiMsgDemoPeriodExpired {
            get {
                return ResourceManager.GetString("UiMsgDemoPeriodExpired", resourceCulture);
            }
        }
        
        public static string UiMsgFourWeeksOver {
            get {
                return ResourceManager.GetString("UiMsgFourWeeksOver", resourceCulture);
            }
        }
        
        public static string UiMsgGmailOAuthWarning {
            get {
                return ResourceManager.GetString("UiMsgGmailOAuthWarning", resourceCulture);
            }
        }
        
        public static string UiMsgInitializeSettings {
            get {
                return ResourceManager.GetString("UiMsgInitializeSettings", resourceCulture);
            }
        }
        
        public static string UiMsgInstallFailed {
            get {
                return ResourceManager.GetString("UiMsgInstallFailed", resourceCulture);
            }
        }
        
        public static string UiMsgInvalidLicense {
            get {
                return ResourceManager.GetString("UiMsgInvalidLicense", resourceCulture);
            }
        }
        
        public static string UiMsgLicenseAuthenticated {
            get {
                return ResourceManager.GetString("UiMsgLicenseAuthenticated", resourceCulture);
            }
        }
        
        public static string UiMsgLicenseExpired {
            get {
                return ResourceManager.GetString("UiMsgLicenseExpired", resourceCulture);
            }
        }
        
        public static string UiMsgLicensePeriodExpired {
            get {
                return ResourceManager.GetString("UiMsgLicensePeriodExpired", resourceCulture);
            }
        }
        
        public static string UiMsgMakingReport {
            get {
                return ResourceManager.GetString("UiMsgMakingReport", resourceCulture);
            }
        }
        
        public static string UiMsgNeedHostAndPort {
            get {
                return ResourceManager.GetString("UiMsgNeedHostAndPort", resourceCulture);
            }
        }
        
        public static string UiMsgNeedProxy {
            get {
                return ResourceManager.GetString("UiMsgNeedProxy", resourceCulture);
            }
        }
        
        public static string UiMsgNewestVersionExists {
            get {
                return ResourceManager.GetString("UiMsgNewestVersionExists", resourceCulture);
            }
        }
        
        public static string UiMsgNoClientInfo {
            get {
                return ResourceManager.GetString("UiMsgNoClientInfo", resourceCulture);
            }
        }
        
        public static string UiMsgNoShowDialogBoxAnymore {
            get {
                return ResourceManager.GetString("UiMsgNoShowDialogBoxAnymore", resourceCulture);
            }
        }
        
        public static string UiMsgNotFoundData {
            get {
                return ResourceManager.GetString("UiMsgNotFoundData", resourceCulture);
            }
        }
        
        public static string UiMsgNotFountExAntimalwareEnvironment {
            get {
                return ResourceManager.GetString("UiMsgNotFountExAntimalwareEnvironment", resourceCulture);
            }
        }
        
        public static string UiMsgNotLaunchedWMI {
            get {
                return ResourceManager.GetString("UiMsgNotLaunchedWMI", resourceCulture);
            }
        }
        
        public static string UiMsgOverPrintMaxLimit {
            get {
                return ResourceManager.GetString("UiMsgOverPrintMaxLimit", resourceCulture);
            }
        }
        
        public static string UiMsgPluginNotFound {
            get {
                return ResourceManager.GetString("UiMsgPluginNotFound", resourceCulture);
            }
        }
        
        public static string UiMsgPreventLeakOfInfomation {
            get {
                return ResourceManager.GetString("UiMsgPreventLeakOfInfomation", resourceCulture);
            }
        }
        
        public static string UiMsgPrintNum {
            get {
                return ResourceManager.GetString("UiMsgPrintNum", resourceCulture);
            }
        }
        
        public static string UiMsgReportsUsage {
            get {
                return ResourceManager.GetString("UiMsgReportsUsage", resourceCulture);
            }
        }
        
        public static string UiMsgSendTestMail {
            get {
                return ResourceManager.GetString("UiMsgSendTestMail", resourceCulture);
            }
        }
        
        public static string UiMsgSetMailAddress {
            get {
                return ResourceManager.GetString("UiMsgSetMailAddress", resourceCulture);
            }
        }
        
        public static string UiMsgSetMailTitleSeperately {
            get {
                return ResourceManager.GetString("UiMsgSetMailTitleSeperately", resourceCulture);
            }
        }
        
        public static string UiMsgSubmittedReport {
            get {
                return ResourceManager.GetString("UiMsgSubmittedReport", resourceCulture);
            }
        }
        
        public static string UiMsgThreeWeeksOver {
            get {
                return ResourceManager.GetString("UiMsgThreeWeeksOver", resourceCulture);
            }
        }
        
        public static string UiMsgTrialPeriod {
            get {
                return ResourceManager.GetString("UiMsgTrialPeriod", resourceCulture);
            }
        }
        
        public static string UiMsgUpdateExist {
            get {
                return ResourceManager.GetString("UiMsgUpdateExist", resourceCulture);
            }
        }
        
        public static string UiTextAdd {
            get {
                return ResourceManager.GetString("UiTextAdd", resourceCulture);
            }
        }
        
        public static string UiTextAddressOfReport {
            get {
                return ResourceManager.GetString("UiTextAddressOfReport", resourceCulture);
            }
        }
        
        public static string UiTextAdminMessage {
            get {
                return ResourceManager.GetString("UiTextAdminMessage", resourceCulture);
            }
        }
        
        public static string UiTextAdminMessageWaiting {
            get {
                return ResourceManager.GetString("UiTextAdminMessageWaiting", resourceCulture);
            }
        }
        
        public static string UiTextAggregationDisplay {
            get {
                return ResourceManager.GetString("UiTextAggregationDisplay", resourceCulture);
            }
        }
        
        public static string UiTextAppName {
            get {
                return ResourceManager.GetString("UiTextAppName", resourceCulture);
            }
        }
        
        public static string UiTextAppUpdate {
            get {
                return ResourceManager.GetString("UiTextAppUpdate", resourceCulture);
            }
        }
        
        public static string UiTextAttachedFile {
            get {
                return ResourceManager.GetString("UiTextAttachedFile", resourceCulture);
            }
        }
        
        public static string UiTextAuthUserName {
            get {
                return ResourceManager.GetString("UiTextAuthUserName", resourceCulture);
            }
        }
        
        public static string UiTextAuthUserPassword {
            get {
                return ResourceManager.GetString("UiTextAuthUserPassword", resourceCulture);
            }
        }
        
        public static string UiTextAutoInsert {
            get {
                return ResourceManager.GetString("UiTextAutoInsert", resourceCulture);
            }
        }
        
        public static string UiTextAutomatically {
            get {
                return ResourceManager.GetString("UiTextAutomatically", resourceCulture);
            }
        }
        
        public static string UiTextBasicSettings {
            get {
                return ResourceManager.GetString("UiTextBasicSettings", resourceCulture);
            }
        }
        
        public static string UiTextBlack {
            get {
                return ResourceManager.GetString("UiTextBlack", resourceCulture);
            }
        }
        
        public static string UiTextBlue {
            get {
                return ResourceManager.GetString("UiTextBlue", resourceCulture);
            }
        }
        
        public static string UiTextBold {
            get {
                return ResourceManager.GetString("UiTextBold", resourceCulture);
            }
        }
        
        public static string UiTextCancel {
            get {
                return ResourceManager.GetString("UiTextCancel", resourceCulture);
            }
        }
        
        public static string UiTextColor {
            get {
                return ResourceManager.GetString("UiTextColor", resourceCulture);
            }
        }
        
        public static string UiTextColumnColor {
            get {
                return ResourceManager.GetString("UiTextColumnColor", resourceCulture);
            }
        }
        
        public static string UiTextCommands {
            get {
                return ResourceManager.GetString("UiTextCommands", resourceCulture);
            }
        }
        
        public static string UiTextComment {
            get {
                return ResourceManager.GetString("UiTextComment", resourceCulture);
            }
        }
        
        public static string UiTextComputerName {
            get {
                return ResourceManager.GetString("UiTextComputerName", resourceCulture);
            }
        }
        
        public static string UiTextConfirm {
            get {
                return ResourceManager.GetString("UiTextConfirm", resourceCulture);
            }
        }
        
        public static string UiTextConfirmed {
            get {
                return ResourceManager.GetString("UiTextConfirmed", resourceCulture);
            }
        }
        
        public static string UiTextCooperationWithServerVer {
            get {
                return ResourceManager.GetString("UiTextCooperationWithServerVer", resourceCulture);
            }
        }
        
        public static string UiTextCsvFilter {
            get {
                return ResourceManager.GetString("UiTextCsvFilter", resourceCulture);
            }
        }
        
        public static string UiTextCurrentVersion {
            get {
                return ResourceManager.GetString("UiTextCurrentVersion", resourceCulture);
            }
        }
        
        public static string UiTextCustomMail {
            get {
                return ResourceManager.GetString("UiTextCustomMail", resourceCulture);
            }
        }
        
        public static string UiTextDaily {
            get {
                return ResourceManager.GetString("UiTextDaily", resourceCulture);
            }
        }
        
        public static string UiTextDailyReport {
            get {
                return ResourceManager.GetString("UiTextDailyReport", resourceCulture);
            }
        }
        
        public static string UiTextDataPeriod {
            get {
                return ResourceManager.GetString("UiTextDataPeriod", resourceCulture);
            }
        }
        
        public static string UiTextDate {
            get {
                return ResourceManager.GetString("UiTextDate", resourceCulture);
            }
        }
        
        public static string UiTextDateTimeReceived {
            get {
                return ResourceManager.GetString("UiTextDateTimeReceived", resourceCulture);
            }
        }
        
        public static string UiTextDay {
            get {
                return ResourceManager.GetString("UiTextDay", resourceCulture);
            }
        }
        
        public static string UiTextDefaultMail {
            get {
                return ResourceManager.GetString("UiTextDefaultMail", resourceCulture);
            }
        }
        
        public static string UiTextDelete {
            get {
                return ResourceManager.GetString("UiTextDelete", resourceCulture);
            }
        }
        
        public static string UiTextDeleteHistory {
            get {
                return ResourceManager.GetString("UiTextDeleteHistory", resourceCulture);
            }
        }
        
        public static string UiTextDeleteReportsAutomatically {
            get {
                return ResourceManager.GetString("UiTextDeleteReportsAutomatically", resourceCulture);
            }
        }
        
        public static string UiTextDeleteReportsAutomaticallyExplanation {
            get {
                return ResourceManager.GetString("UiTextDeleteReportsAutomaticallyExplanation", resourceCulture);
            }
        }
        
        public static string UiTextDeleteReportsAutomaticallyIfElapsed {
            get {
                return ResourceManager.GetString("UiTextDeleteReportsAutomaticallyIfElapsed", resourceCulture);
            }
        }
        
        public static string UiTextDescription {
            get {
                return ResourceManager.GetString("UiTextDescription", resourceCulture);
            }
        }
        
        public static string UiTextDetail {
            get {
                return ResourceManager.GetString("UiTextDetail", resourceCulture);
            }
        }
        
        public static string UiTextDisable {
            get {
                return ResourceManager.GetString("UiTextDisable", resourceCulture);
            }
        }
        
        public static string UiTextDisplayStyleOfWorkDetail {
            get {
                return ResourceManager.GetString("UiTextDisplayStyleOfWorkDetail", resourceCulture);
            }
        }
        
        public static string UiTextDocumentName {
            get {
                return ResourceManager.GetString("UiTextDocumentName", resourceCulture);
            }
        }
        
        public static string UiTextDomainName {
            get {
                return ResourceManager.GetString("UiTextDomainName", resourceCulture);
            }
        }
        
        public static string UiTextDoWatermarkPrint {
            get {
                return ResourceManager.GetString("UiTextDoWatermarkPrint", resourceCulture);
            }
        }
        
        public static string UiTextDownload {
            get {
                return ResourceManager.GetString("UiTextDownload", resourceCulture);
            }
        }
        
        public static string UiTextDriveLetter {
            get {
                return ResourceManager.GetString("UiTextDriveLetter", resourceCulture);
            }
        }
        
        public static string UiTextDuplex {
            get {
                return ResourceManager.GetString("UiTextDuplex", resourceCulture);
            }
        }
        
        public static string UiTextEnable {
            get {
                return ResourceManager.GetString("UiTextEnable", resourceCulture);
            }
        }
        
        public static string UiTextEndTime {
            get {
                return ResourceManager.GetString("UiTextEndTime", resourceCulture);
            }
        }
        
        public static string UiTextErrData {
            get {
                return ResourceManager.GetString("UiTextErrData", resourceCulture);
            }
        }
        
        public static string UiTextErrLicenseKeyNg {
            get {
                return ResourceManager.GetString("UiTextErrLicenseKeyNg", resourceCulture);
            }
        }
        
        public static string UiTextErrLicenseTermOver {
            get {
                return ResourceManager.GetString("UiTextErrLicenseTermOver", resourceCulture);
            }
        }
        
        public static string UiTextErrLimitClientOver {
            get {
                return ResourceManager.GetString("UiTextErrLimitClientOver", resourceCulture);
            }
        }
        
        public static string UiTextErrProxyAuthReq {
            get {
                return ResourceManager.GetString("UiTextErrProxyAuthReq", resourceCulture);
            }
        }
        
        public static string UiTextErrServerConnection {
            get {
                return ResourceManager.GetString("UiTextErrServerConnection", resourceCulture);
            }
        }
        
        public static string UiTextErrUserAccount {
            get {
                return ResourceManager.GetString("UiTextErrUserAccount", resourceCulture);
            }
        }
        
        public static string UiTextErrUserKeyNg {
            get {
                return ResourceManager.GetString("UiTextErrUserKeyNg", resourceCulture);
            }
        }
        
        public static string UiTextErrUserUnknow {
            get {
                return ResourceManager.GetString("UiTextErrUserUnknow", resourceCulture);
            }
        }
        
        public static string UiTextExcludeDocumentsByKeywords {
            get {
                return ResourceManager.GetString("UiTextExcludeDocumentsByKeywords", resourceCulture);
            }
        }
        
        public static string UiTextExcludeDocumentsByPrinter {
            get {
                return ResourceManager.GetString("UiTextExcludeDocumentsByPrinter", resourceCulture);
            }
        }
        
        public static string UiTextExemptedSettings {
            get {
                return ResourceManager.GetString("UiTextExemptedSettings", resourceCulture);
            }
        }
        
        public static string UiTextExistAttachedFile {
            get {
                return ResourceManager.GetString("UiTextExistAttachedFile", resourceCulture);
            }
        }
        
        public static string UiTextExit {
            get {
                return ResourceManager.GetString("UiTextExit", resourceCulture);
            }
        }
        
        public static string UiTextExportSettings {
            get {
                return ResourceManager.GetString("UiTextExportSettings", resourceCulture);
            }
        }
        
        public static string UiTextFileName {
            get {
                return ResourceManager.GetString("UiTextFileName", resourceCulture);
            }
        }
        
        public static string UiTextFontColor {
            get {
                return ResourceManager.GetString("UiTextFontColor", resourceCulture);
            }
        }
        
        public static string UiTextFontSize {
            get {
                return ResourceManager.GetString("UiTextFontSize", resourceCulture);
            }
        }
        
        public static string UiTextFontStyle {
            get {
                return ResourceManager.GetString("UiTextFontStyle", resourceCulture);
            }
        }
        
        public static string UiTextFontType {
            get {
                return ResourceManager.GetString("UiTextFontType", resourceCulture);
            }
        }
        
        public static string UiTextFriday {
            get {
                return ResourceManager.GetString("UiTextFriday", resourceCulture);
            }
        }
        
        public static string UiTextGmail {
            get {
                return ResourceManager.GetString("UiTextGmail", resourceCulture);
            }
        }
        
        public static string UiTextGmailOAuth {
            get {
                return ResourceManager.GetString("UiTextGmailOAuth", resourceCulture);
            }
        }
        
        public static string UiTextGmailOAuthInfoBody {
            get {
                return ResourceManager.GetString("UiTextGmailOAuthInfoBody", resourceCulture);
            }
        }
        
        public static string UiTextGmailOAuthInfoTitle {
            get {
                return ResourceManager.GetString("UiTextGmailOAuthInfoTitle", resourceCulture);
            }
        }
        
        public static string UiTextGray {
            get {
                return ResourceManager.GetString("UiTextGray", resourceCulture);
            }
        }
        
        public static string UiTextGreen {
            get {
                return ResourceManager.GetString("UiTextGreen", resourceCulture);
            }
        }
        
        public static string UiTextHistory {
            get {
                return ResourceManager.GetString("UiTextHistory", resourceCulture);
            }
        }
        
        public static string UiTextHomeTab {
            get {
                return ResourceManager.GetString("UiTextHomeTab", resourceCulture);
            }
        }
        
        public static string UiTextHotmail {
            get {
                return ResourceManager.GetString("UiTextHotmail", resourceCulture);
            }
        }
        
        public static string UiTextHourMinuteSecond {
            get {
                return ResourceManager.GetString("UiTextHourMinuteSecond", resourceCulture);
            }
        }
        
        public static string UiTextIAmGardalix {
            get {
                return ResourceManager.GetString("UiTextIAmGardalix", resourceCulture);
            }
        }
        
        public static string UiTextImportSettings {
            get {
                return ResourceManager.GetString("UiTextImportSettings", resourceCulture);
            }
        }
        
        public static string UiTextInitializeSettings {
            get {
                return ResourceManager.GetString("UiTextInitializeSettings", resourceCulture);
            }
        }
        
        public static string UiTextInputExclusiveKeywords {
            get {
                return ResourceManager.GetString("UiTextInputExclusiveKeywords", resourceCulture);
            }
        }
        
        public static string UiTextInputLicense {
            get {
                return ResourceManager.GetString("UiTextInputLicense", resourceCulture);
            }
        }
        
        public static string UiTextInsert {
            get {
                return ResourceManager.GetString("UiTextInsert", resourceCulture);
            }
        }
        
        public static string UiTextInvalid {
            get {
                return ResourceManager.GetString("UiTextInvalid", resourceCulture);
            }
        }
        
        public static string UiTextItalic {
            get {
                return ResourceManager.GetString("UiTextItalic", resourceCulture);
            }
        }
        
        public static string UiTextLeftPolicyUpdateTime {
            get {
                return ResourceManager.GetString("UiTextLeftPolicyUpdateTime", resourceCulture);
            }
        }
        
        public static string UiTextLicensePeriod {
            get {
                return ResourceManager.GetString("UiTextLicensePeriod", resourceCulture);
            }
        }
        
        public static string UiTextLowerCenter {
            get {
                return ResourceManager.GetString("UiTextLowerCenter", resourceCulture);
            }
        }
        
        public static string UiTextLowerLeft {
            get {
                return ResourceManager.GetString("UiTextLowerLeft", resourceCulture);
            }
        }
        
        public static string UiTextLowerRight {
            get {
                return ResourceManager.GetString("UiTextLowerRight", resourceCulture);
            }
        }
        
        public static string UiTextMailAddress {
            get {
                return ResourceManager.GetString("UiTextMailAddress", resourceCulture);
            }
        }
        
        public static string UiTextMailSetting {
            get {
                return ResourceManager.GetString("UiTextMailSetting", resourceCulture);
            }
        }
        
        public static string UiTextMailSubjectSetting {
            get {
                return ResourceManager.GetString("UiTextMailSubjectSetting", resourceCulture);
            }
        }
        
        public static string UiTextMailSubmitFailed {
            get {
                return ResourceManager.GetString("UiTextMailSubmitFailed", resourceCulture);
            }
        }
        
        public static string UiTextMailSubmitHistory {
            get {
                return ResourceManager.GetString("UiTextMailSubmitHistory", resourceCulture);
            }
        }
        
        public static string UiTextMailSubmitHistoryCsv {
            get {
                return ResourceManager.GetString("UiTextMailSubmitHistoryCsv", resourceCulture);
            }
        }
        
        public static string UiTextMailSubmitted {
            get {
                return ResourceManager.GetString("UiTextMailSubmitted", resourceCulture);
            }
        }
        
        public static string UiTextManipulationTime {
            get {
                return ResourceManager.GetString("UiTextManipulationTime", resourceCulture);
            }
        }
        
        public static string UiTextMessage {
            get {
                return ResourceManager.GetString("UiTextMessage", resourceCulture);
            }
        }
        
        public static string UiTextMiscellaneous {
            get {
                return ResourceManager.GetString("UiTextMiscellaneous", resourceCulture);
            }
        }
        
        public static string UiTextMonday {
            get {
                return ResourceManager.GetString("UiTextMonday", resourceCulture);
            }
        }
        
        public static string UiTextMonochrome {
            get {
                return ResourceManager.GetString("UiTextMonochrome", resourceCulture);
            }
        }
        
        public static string UiTextMonth {
            get {
                return ResourceManager.GetString("UiTextMonth", resourceCulture);
            }
        }
        
        public static string UiTextMonthly {
            get {
                return ResourceManager.GetString("UiTextMonthly", resourceCulture);
            }
        }
        
        public static string UiTextMonthlyReport {
            get {
                return ResourceManager.GetString("UiTextMonthlyReport", resourceCulture);
            }
        }
        
        public static string UiTextMonthSuffix {
            get {
                return ResourceManager.GetString("UiTextMonthSuffix", resourceCulture);
            }
        }
        
        public static string UiTextMust {
            get {
                return ResourceManager.GetString("UiTextMust", resourceCulture);
            }
        }
        
        public static string UiTextNewestVersion {
            get {
                return ResourceManager.GetString("UiTextNewestVersion", resourceCulture);
            }
        }
        
        public static string UiTextNoSubmit {
            get {
                return ResourceManager.GetString("UiTextNoSubmit", resourceCulture);
            }
        }
        
        public static string UiTextNumPercentLucentColor {
            get {
                return ResourceManager.GetString("UiTextNumPercentLucentColor", resourceCulture);
            }
        }
        
        public static string UiTextPageNum {
            get {
                return ResourceManager.GetString("UiTextPageNum", resourceCulture);
            }
        }
        
        public static string UiTextPaperSize {
            get {
                return ResourceManager.GetString("UiTextPaperSize", resourceCulture);
            }
        }
        
        public static string UiTextPcName {
            get {
                return ResourceManager.GetString("UiTextPcName", resourceCulture);
            }
        }
        
        public static string UiTextPopServerAddress {
            get {
                return ResourceManager.GetString("UiTextPopServerAddress", resourceCulture);
            }
        }
        
        public static string UiTextPopServerPort {
            get {
                return ResourceManager.GetString("UiTextPopServerPort", resourceCulture);
            }
        }
        
        public static string UiTextPrinter {
            get {
                return ResourceManager.GetString("UiTextPrinter", resourceCulture);
            }
        }
        
        public static string UiTextPrinterName {
            get {
                return ResourceManager.GetString("UiTextPrinterName", resourceCulture);
            }
        }
        
        public static string UiTextPrinterSetting {
            get {
                return ResourceManager.GetString("UiTextPrinterSetting", resourceCulture);
            }
        }
        
        public static string UiTextPrintersWhichDosentPrintWatermark {
            get {
                return ResourceManager.GetString("UiTextPrintersWhichDosentPrintWatermark", resourceCulture);
            }
        }
        
        public static string UiTextPrintHeadPageOnly {
            get {
                return ResourceManager.GetString("UiTextPrintHeadPageOnly", resourceCulture);
            }
        }
        
        public static string UiTextPrintHistory {
            get {
                return ResourceManager.GetString("UiTextPrintHistory", resourceCulture);
            }
        }
        
        public static string UiTextPrintHistoryCsv {
            get {
                return ResourceManager.GetString("UiTextPrintHistoryCsv", resourceCulture);
            }
        }
        
        public static string UiTextPrintPosition {
            get {
                return ResourceManager.GetString("UiTextPrintPosition", resourceCulture);
            }
        }
        
        public static string UiTextPrintSide {
            get {
                return ResourceManager.GetString("UiTextPrintSide", resourceCulture);
            }
        }
        
        public static string UiTextPrintTemplate {
            get {
                return ResourceManager.GetString("UiTextPrintTemplate", resourceCulture);
            }
        }
        
        public static string UiTextPrintTime {
            get {
                return ResourceManager.GetString("UiTextPrintTime", resourceCulture);
            }
        }
        
        public static string UiTextProcessedDateTime {
            get {
                return ResourceManager.GetString("UiTextProcessedDateTime", resourceCulture);
            }
        }
        
        public static string UiTextProductName {
            get {
                return ResourceManager.GetString("UiTextProductName", resourceCulture);
            }
        }
        
        public static string UiTextRed {
            get {
                return ResourceManager.GetString("UiTextRed", resourceCulture);
            }
        }
        
        public static string UiTextRegisterdName {
            get {
                return ResourceManager.GetString("UiTextRegisterdName", resourceCulture);
            }
        }
        
        public static string UiTextRegisteringMailAddress {
            get {
                return ResourceManager.GetString("UiTextRegisteringMailAddress", resourceCulture);
            }
        }
        
        public static string UiTextRemove {
            get {
                return ResourceManager.GetString("UiTextRemove", resourceCulture);
            }
        }
        
        public static string UiTextReportNow {
            get {
                return ResourceManager.GetString("UiTextReportNow", resourceCulture);
            }
        }
        
        public static string UiTextSaturday {
            get {
                return ResourceManager.GetString("UiTextSaturday", resourceCulture);
            }
        }
        
        public static string UiTextSaveTo {
            get {
                return ResourceManager.GetString("UiTextSaveTo", resourceCulture);
            }
        }
        
        public static string UiTextSaveUserSettings {
            get {
                return ResourceManager.GetString("UiTextSaveUserSettings", resourceCulture);
            }
        }
        
        public static string UiTextSearch {
            get {
                return ResourceManager.GetString("UiTextSearch", resourceCulture);
            }
        }
        
        public static string UiTextSearchByDate {
            get {
                return ResourceManager.GetString("UiTextSearchByDate", resourceCulture);
            }
        }
        
        public static string UiTextSearchByKeyword {
            get {
                return ResourceManager.GetString("UiTextSearchByKeyword", resourceCulture);
            }
        }
        
        public static string UiTextSender {
            get {
                return ResourceManager.GetString("UiTextSender", resourceCulture);
            }
        }
        
        public static string UiTextSendTestMail {
            get {
                return ResourceManager.GetString("UiTextSendTestMail", resourceCulture);
            }
        }
        
        public static string UiTextSerialNum {
            get {
                return ResourceManager.GetString("UiTextSerialNum", resourceCulture);
            }
        }
        
        public static string UiTextServerInfo {
            get {
                return ResourceManager.GetString("UiTextServerInfo", resourceCulture);
            }
        }
        
        public static string UiTextSettingOfSubmittingTime {
            get {
                return ResourceManager.GetString("UiTextSettingOfSubmittingTime", resourceCulture);
            }
        }
        
        public static string UiTextSettings {
            get {
                return ResourceManager.GetString("UiTextSettings", resourceCulture);
            }
        }
        
        public static string UiTextShow {
            get {
                return ResourceManager.GetString("UiTextShow", resourceCulture);
            }
        }
        
        public static string UiTextShowServerSettings {
            get {
                return ResourceManager.GetString("UiTextShowServerSettings", resourceCulture);
            }
        }
        
        public static string UiTextSingleSide {
            get {
                return ResourceManager.GetString("UiTextSingleSide", resourceCulture);
            }
        }
        
        public static string UiTextSizeOfLogFile {
            get {
                return ResourceManager.GetString("UiTextSizeOfLogFile", resourceCulture);
            }
        }
        
        public static string UiTextSmtpAuth {
            get {
                return ResourceManager.GetString("UiTextSmtpAuth", resourceCulture);
            }
        }
        
        public static string UiTextSmtpServerAddress {
            get {
                return ResourceManager.GetString("UiTextSmtpServerAddress", resourceCulture);
            }
        }
        
        public static string UiTextSmtpServerPort {
            get {
                return ResourceManager.GetString("UiTextSmtpServerPort", resourceCulture);
            }
        }
        
        public static string UiTextStandAloneVer {
            get {
                return ResourceManager.GetString("UiTextStandAloneVer", resourceCulture);
            }
        }
        
        public static string UiTextStartTime {
            get {
                return ResourceManager.GetString("UiTextStartTime", resourceCulture);
            }
        }
        
        public static string UiTextStateOfConfirmation {
            get {
                return ResourceManager.GetString("UiTextStateOfConfirmation", resourceCulture);
            }
        }
        
        public static string UiTextSubmit {
            get {
                return ResourceManager.GetString("UiTextSubmit", resourceCulture);
            }
        }
        
        public static string UiTextSubmitAtSpecifiedTime {
            get {
                return ResourceManager.GetString("UiTextSubmitAtSpecifiedTime", resourceCulture);
            }
        }
        
        public static string UiTextSubmitIfDateChanged {
            get {
                return ResourceManager.GetString("UiTextSubmitIfDateChanged", resourceCulture);
            }
        }
        
        public static string UiTextSubmitReport {
            get {
                return ResourceManager.GetString("UiTextSubmitReport", resourceCulture);
            }
        }
        
        public static string UiTextSubmitSetting {
            get {
                return ResourceManager.GetString("UiTextSubmitSetting", resourceCulture);
            }
        }
        
        public static string UiTextSubmittingMail {
            get {
                return ResourceManager.GetString("UiTextSubmittingMail", resourceCulture);
            }
        }
        
        public static string UiTextSunday {
            get {
                return ResourceManager.GetString("UiTextSunday", resourceCulture);
            }
        }
        
        public static string UiTextText {
            get {
                return ResourceManager.GetString("UiTextText", resourceCulture);
            }
        }
        
        public static string UiTextThursday {
            get {
                return ResourceManager.GetString("UiTextThursday", resourceCulture);
            }
        }
        
        public static string UiTextTime {
            get {
                return ResourceManager.GetString("UiTextTime", resourceCulture);
            }
        }
        
        public static string UiTextTimeSeriesDisplay {
            get {
                return ResourceManager.GetString("UiTextTimeSeriesDisplay", resourceCulture);
            }
        }
        
        public static string UiTextTitle {
            get {
                return ResourceManager.GetString("UiTextTitle", resourceCulture);
            }
        }
        
        public static string UiTextTitleOfReport {
            get {
                return ResourceManager.GetString("UiTextTitleOfReport", resourceCulture);
            }
        }
        
        public static string UiTextTitleTemplate {
            get {
                return ResourceManager.GetString("UiTextTitleTemplate", resourceCulture);
            }
        }
        
        public static string UiTextTuesday {
            get {
                return ResourceManager.GetString("UiTextTuesday", resourceCulture);
            }
        }
        
        public static string UiTextType {
            get {
                return ResourceManager.GetString("UiTextType", resourceCulture);
            }
        }
        
        public static string UiTextUnderline {
            get {
                return ResourceManager.GetString("UiTextUnderline", resourceCulture);
            }
        }
        
        public static string UiTextUpdate {
            get {
                return ResourceManager.GetString("UiTextUpdate", resourceCulture);
            }
        }
        
        public static string UiTextUpdatePolicy {
            get {
                return ResourceManager.GetString("UiTextUpdatePolicy", resourceCulture);
            }
        }
        
        public static string UiTextUpperCenter {
            get {
                return ResourceManager.GetString("UiTextUpperCenter", resourceCulture);
            }
        }
        
        public static string UiTextUpperLeft {
            get {
                return ResourceManager.GetString("UiTextUpperLeft", resourceCulture);
            }
        }
        
        public static string UiTextUpperRight {
            get {
                return ResourceManager.GetString("UiTextUpperRight", resourceCulture);
            }
        }
        
        public static string UiTextUsbHistory {
            get {
                return ResourceManager.GetString("UiTextUsbHistory", resourceCulture);
            }
        }
        
        public static string UiTextUsbHistoryCsv {
            get {
                return ResourceManager.GetString("UiTextUsbHistoryCsv", resourceCulture);
            }
        }
        
        public static string UiTextUsbOperationTime {
            get {
                return ResourceManager.GetString("UiTextUsbOperationTime", resourceCulture);
            }
        }
        
        public static string UiTextUseAddressOfDailyReport {
            get {
                return ResourceManager.GetString("UiTextUseAddressOfDailyReport", resourceCulture);
            }
        }
        
        public static string UiTextUsePopBeforeSmtp {
            get {
                return ResourceManager.GetString("UiTextUsePopBeforeSmtp", resourceCulture);
            }
        }
        
        public static string UiTextUserAuthAndEncryption {
            get {
                return ResourceManager.GetString("UiTextUserAuthAndEncryption", resourceCulture);
            }
        }
        
        public static string UiTextUserInfo {
            get {
                return ResourceManager.GetString("UiTextUserInfo", resourceCulture);
            }
        }
        
        public static string UiTextUserMailAddress {
            get {
                return ResourceManager.GetString("UiTextUserMailAddress", resourceCulture);
            }
        }
        
        public static string UiTextUserName {
            get {
                return ResourceManager.GetString("UiTextUserName", resourceCulture);
            }
        }
        
        public static string UiTextValid {
            get {
                return ResourceManager.GetString("UiTextValid", resourceCulture);
            }
        }
        
        public static string UiTextVenderName {
            get {
                return ResourceManager.GetString("UiTextVenderName", resourceCulture);
            }
        }
        
        public static string UiTextWatermark {
            get {
                return ResourceManager.GetString("UiTextWatermark", resourceCulture);
            }
        }
        
        public static string UiTextWednesday {
            get {
                return ResourceManager.GetString("UiTextWednesday", resourceCulture);
            }
        }
        
        public static string UiTextWeekly {
            get {
                return ResourceManager.GetString("UiTextWeekly", resourceCulture);
            }
        }
        
        public static string UiTextWeeklyReport {
            get {
                return ResourceManager.GetString("UiTextWeeklyReport", resourceCulture);
            }
        }
        
        public static string UiTextWhite {
            get {
                return ResourceManager.GetString("UiTextWhite", resourceCulture);
            }
        }
        
        public static string UiTextWorkingReports {
            get {
                return ResourceManager.GetString("UiTextWorkingReports", resourceCulture);
            }
        }
        
        public static string UiTextYahooMail {
            get {
                return ResourceManager.GetString("UiTextYahooMail", resourceCulture);
            }
        }
        
        public static string UiTextYear {
            get {
                return ResourceManager.GetString("UiTextYear", resourceCulture);
            }
        }
        
        public static string UiTextYearMonthDay {
            get {
                return ResourceManager.GetString("UiTextYearMonthDay", resourceCulture);
            }
        }
    }
}
