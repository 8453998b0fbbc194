using System.Resources;

namespace FreeAllDownload
{
    /// <summary>
    /// The program's pool of named resources (texts and images), looked up in the framework's
    /// resource tables; a name none of them holds gives null.
    /// </summary>
    internal static class ResPool
    {
        private static readonly ResourceManager[] managers =
        {
            new ResourceManager("AlnoZa.Resources.CommonData", typeof(AlnoZa.Resources.CommonData).Assembly),
            new ResourceManager("AlnoZa.YouTubeResources.Strings", typeof(AlnoZa.YouTubeResources.Strings).Assembly),
        };

        internal static object GetResource(string name)
        {
            foreach (ResourceManager manager in managers)
            {
                object value = manager.GetObject(name);
                if (value != null)
                    return value;
            }
            return null;
        }
    }
}
