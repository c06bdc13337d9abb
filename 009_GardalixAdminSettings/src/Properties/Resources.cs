/*
 * Strongly typed, read-only accessors for the string table embedded as
 * Gardalix.AdminSettings.Properties.Resources. Each string property passes its own name as the
 * lookup key to one shared ResourceManager, along with the Culture override. The manager is
 * created on first use and then cached. While Culture is null, each lookup follows the calling
 * thread's CurrentUICulture and falls back through parent cultures to the neutral resources. Util
 * reads UiTextAdminSettings from here as the caption for its message boxes.
 */
namespace Gardalix.AdminSettings.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        /// <summary>
        /// Cache for the manager. It stays null until the ResourceManager getter first runs, and
        /// the shown code never resets it.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture override shared by every property. When null, GetString uses the current
        /// thread's UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor is internal, so outside code cannot create instances and reaches the
        /// strings only through the static members.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Builds the manager only on the first read; every later read returns the cached
                // instance.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the manifest resource name in this assembly. If no
                    // neutral resources are found under that name, GetString throws
                    // MissingManifestResourceException instead of returning null.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Gardalix.AdminSettings.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースに対し、
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            // Assigning Culture changes lookups on all threads at once, because it is a single
            // static field, not per-thread state.
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiMsgConfirmRemoveWhiteList {
            // Each getter in this class reads the key equal to its property name, using
            // resourceCulture. A key missing from the whole fallback chain returns null instead of
            // throwing, so a key removed from the .resx shows up as a null string at the call
            // site.
            get {
                return ResourceManager.GetString("UiMsgConfirmRemoveWhiteList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiMsgHardwareSetting {
            get {
                return ResourceManager.GetString("UiMsgHardwareSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiMsgInputInitialPassword {
            get {
                return ResourceManager.GetString("UiMsgInputInitialPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiMsgNeedOsReboot {
            get {
                return ResourceManager.GetString("UiMsgNeedOsReboot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiMsgNotExistSettings {
            get {
                return ResourceManager.GetString("UiMsgNotExistSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiMsgPasswordIsWrong {
            get {
                return ResourceManager.GetString("UiMsgPasswordIsWrong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiMsgPrintLimitDescription {
            get {
                return ResourceManager.GetString("UiMsgPrintLimitDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiMsgPrintNumDesc {
            get {
                return ResourceManager.GetString("UiMsgPrintNumDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiMsgSettingsApplied {
            get {
                return ResourceManager.GetString("UiMsgSettingsApplied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiMsgSettingsAppliedNeedReboot {
            get {
                return ResourceManager.GetString("UiMsgSettingsAppliedNeedReboot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiMsgValidForMtpRtp {
            get {
                return ResourceManager.GetString("UiMsgValidForMtpRtp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiMsgWhiteListProceed {
            get {
                return ResourceManager.GetString("UiMsgWhiteListProceed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiMsgWriteSerialToAdd {
            get {
                return ResourceManager.GetString("UiMsgWriteSerialToAdd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextAbortPrinting {
            get {
                return ResourceManager.GetString("UiTextAbortPrinting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextAccessable {
            get {
                return ResourceManager.GetString("UiTextAccessable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextActionWhenOverLimit {
            get {
                return ResourceManager.GetString("UiTextActionWhenOverLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextAdd {
            get {
                return ResourceManager.GetString("UiTextAdd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextAddDeviceToWhiteList {
            get {
                return ResourceManager.GetString("UiTextAddDeviceToWhiteList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextAddWhiteList {
            get {
                return ResourceManager.GetString("UiTextAddWhiteList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextAdminPassword {
            get {
                return ResourceManager.GetString("UiTextAdminPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextAdminSettings {
            // This string is the title of the Info, Alert and Confirm message boxes in Util.
            get {
                return ResourceManager.GetString("UiTextAdminSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextAllClipboardOff {
            get {
                return ResourceManager.GetString("UiTextAllClipboardOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextAnnotation {
            get {
                return ResourceManager.GetString("UiTextAnnotation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextApplySettings {
            get {
                return ResourceManager.GetString("UiTextApplySettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextCancel {
            get {
                return ResourceManager.GetString("UiTextCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextCharRestriction {
            get {
                return ResourceManager.GetString("UiTextCharRestriction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextClientUpdateSetting {
            get {
                return ResourceManager.GetString("UiTextClientUpdateSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextColorPrintLimit {
            get {
                return ResourceManager.GetString("UiTextColorPrintLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextConfiguration {
            get {
                return ResourceManager.GetString("UiTextConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextControlUSB {
            get {
                return ResourceManager.GetString("UiTextControlUSB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextControlWPD {
            get {
                return ResourceManager.GetString("UiTextControlWPD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextDelete {
            get {
                return ResourceManager.GetString("UiTextDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextDeviceAccessControlFeature {
            get {
                return ResourceManager.GetString("UiTextDeviceAccessControlFeature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextDeviceConfiguration {
            get {
                return ResourceManager.GetString("UiTextDeviceConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextDeviceLabel {
            get {
                return ResourceManager.GetString("UiTextDeviceLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextDisable {
            get {
                return ResourceManager.GetString("UiTextDisable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextEdit {
            get {
                return ResourceManager.GetString("UiTextEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextEnable {
            get {
                return ResourceManager.GetString("UiTextEnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextEncModeAes256 {
            get {
                return ResourceManager.GetString("UiTextEncModeAes256", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextEncModeNone {
            get {
                return ResourceManager.GetString("UiTextEncModeNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextEncModeZipCrypto {
            get {
                return ResourceManager.GetString("UiTextEncModeZipCrypto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextEncryptionMode {
            get {
                return ResourceManager.GetString("UiTextEncryptionMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextExternalStorage {
            get {
                return ResourceManager.GetString("UiTextExternalStorage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextForceWatermark {
            get {
                return ResourceManager.GetString("UiTextForceWatermark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextForceWatermarkText {
            get {
                return ResourceManager.GetString("UiTextForceWatermarkText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextHideIconFromTaskTray {
            get {
                return ResourceManager.GetString("UiTextHideIconFromTaskTray", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextHideInitializeSettingButton {
            get {
                return ResourceManager.GetString("UiTextHideInitializeSettingButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextHideSettingButton {
            get {
                return ResourceManager.GetString("UiTextHideSettingButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextImpossibleReadAndWrite {
            get {
                return ResourceManager.GetString("UiTextImpossibleReadAndWrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextMailWhenOverLimit {
            get {
                return ResourceManager.GetString("UiTextMailWhenOverLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextMonochromePrinterRegistration {
            get {
                return ResourceManager.GetString("UiTextMonochromePrinterRegistration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextMonochromePrintLimit {
            get {
                return ResourceManager.GetString("UiTextMonochromePrintLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextNoAction {
            get {
                return ResourceManager.GetString("UiTextNoAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextNotAccessable {
            get {
                return ResourceManager.GetString("UiTextNotAccessable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextNoUpdate {
            get {
                return ResourceManager.GetString("UiTextNoUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextOpticalMedia {
            get {
                return ResourceManager.GetString("UiTextOpticalMedia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextPassword {
            get {
                return ResourceManager.GetString("UiTextPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextPrinterName {
            get {
                return ResourceManager.GetString("UiTextPrinterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextReadOnly {
            get {
                return ResourceManager.GetString("UiTextReadOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextRebootRequired {
            get {
                return ResourceManager.GetString("UiTextRebootRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextRefresh {
            get {
                return ResourceManager.GetString("UiTextRefresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextRegister {
            get {
                return ResourceManager.GetString("UiTextRegister", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextRemove {
            get {
                return ResourceManager.GetString("UiTextRemove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextSendDailyReport {
            get {
                return ResourceManager.GetString("UiTextSendDailyReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextSendMonthlyReport {
            get {
                return ResourceManager.GetString("UiTextSendMonthlyReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextSendWeeklyReport {
            get {
                return ResourceManager.GetString("UiTextSendWeeklyReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextSerial {
            get {
                return ResourceManager.GetString("UiTextSerial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextSettings {
            get {
                return ResourceManager.GetString("UiTextSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextSettingsForUsb {
            get {
                return ResourceManager.GetString("UiTextSettingsForUsb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextShowWarning {
            get {
                return ResourceManager.GetString("UiTextShowWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextUnusable {
            get {
                return ResourceManager.GetString("UiTextUnusable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextUpdateAutomatically {
            get {
                return ResourceManager.GetString("UiTextUpdateAutomatically", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextUpdateManually {
            get {
                return ResourceManager.GetString("UiTextUpdateManually", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextUsable {
            get {
                return ResourceManager.GetString("UiTextUsable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextWhiteListLabel {
            get {
                return ResourceManager.GetString("UiTextWhiteListLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一般的なオーバーロードを使用して同形検索に似ているフォームの厳密に型指定された
        ///   リソースを検索します。
        /// </summary>
        public static string UiTextWpd {
            get {
                return ResourceManager.GetString("UiTextWpd", resourceCulture);
            }
        }
    }
}
