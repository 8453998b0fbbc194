// Stand-in for the iTunes integration: iTunes is not on these machines, so the helper answers as
// it does when iTunes is not installed.
namespace AlnoZa.Utils
{
    public static class iTunesHelper
    {
        public static bool IsITtunesInstalled
        {
            get { return false; }
        }
    }
}
