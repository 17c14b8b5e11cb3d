namespace ActShortcuter.Properties
{
    /// <summary>
    /// Resources.resx の画像を読み出すクラス
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("ActShortcuter.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap NO_Image => (System.Drawing.Bitmap)ResourceManager.GetObject("NO_Image");

        internal static System.Drawing.Bitmap logo3 => (System.Drawing.Bitmap)ResourceManager.GetObject("logo3");
    }
}
