namespace SerialViewer.Properties
{
    /// <summary>
    /// Resources.resx の文字列
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created on first use and then reused. The base name must match the embedded
                // resource, or GetString throws MissingManifestResourceException.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("SerialViewer.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   メッセージボックスのタイトル
        /// </summary>
        internal static string UiTextWindowTitle
        {
            get
            {
                // Null if the key is not in the resources.
                return ResourceManager.GetString("UiTextWindowTitle");
            }
        }
    }
}
