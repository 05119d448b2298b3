namespace LorviZa.SingletonModel
{
    /// <summary>
    /// The test pattern and the content selected last, shared by the pages that show them; a page
    /// opens on these.
    /// </summary>
    public class CommonModel
    {
        public static CommonModel Instance { get; } = new CommonModel();

        private CommonModel()
        {
        }

        public TestPatternCmd SelectTestPatternCmd { get; set; } = new TestPatternCmd();

        /// <summary>The id of the selected content.</summary>
        public string SelectContentFileName { get; set; }
    }

    /// <summary>A selected test pattern: its command, display name and its language key, and its image.</summary>
    public class TestPatternCmd
    {
        /// <summary>The command name sent to the device.</summary>
        public string Name { get; set; }

        public string ShowName { get; set; }

        public string ShowNameKey { get; set; }

        /// <summary>Path of the pattern's image.</summary>
        public string Image { get; set; }
    }
}
