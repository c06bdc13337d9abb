namespace TalviRia.Properties
{
    /// <summary>
    /// Resources.resx の文字列
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Resources()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created on first access. The name must match the namespace-qualified name of the
                // embedded .resources.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("TalviRia.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   ダウンレベル (旧バージョンへの切り替え) の案内文
        /// </summary>
        public static string Local_DownLevel_Document
        {
            get
            {
                // ResourceManager returns null when the key is missing.
                return ResourceManager.GetString("Local_DownLevel_Document");
            }
        }
    }
}
