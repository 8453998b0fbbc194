namespace AlnoZa.YouTubeUploader
{
    /// <summary>
    /// YouTube's video categories, in the order the upload form lists them: the names the upload
    /// request takes, and the labels shown to the user.
    /// </summary>
    public class CategoryList
    {
        private static readonly string[] Names =
        {
            "Film", "Autos", "Music", "Animals", "Sports", "Travel", "Games", "People", "Comedy",
            "Entertainment", "News", "Howto", "Education", "Tech", "Nonprofit"
        };

        private static readonly string[] Labels =
        {
            "Film & Animation", "Autos & Vehicles", "Music", "Pets & Animals", "Sports", "Travel & Events",
            "Gaming", "People & Blogs", "Comedy", "Entertainment", "News & Politics", "Howto & Style",
            "Education", "Science & Technology", "Nonprofits & Activism"
        };

        public int Count
        {
            get { return Names.Length; }
        }

        /// <summary>The category names (names true) or their labels, index for index.</summary>
        public string[] GetCategoryList(bool names)
        {
            return (string[])(names ? Names : Labels).Clone();
        }
    }
}
