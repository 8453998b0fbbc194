namespace AlnoZa.YouTubeResources.Properties
{
    /// <summary>
    /// Anchor of the images of the video downloader programs (the popular list's site icons,
    /// looked up by name as "AlnoZa.YouTubeResources.Properties.Resources"). No images are
    /// embedded, so each lookup finds none and the menus show no icon.
    /// </summary>
    public class Resources
    {
    }
}
