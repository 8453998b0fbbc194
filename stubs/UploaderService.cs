// Stands in for the YouTube uploader's web service (the account sign-in that gives the account's
// user id, and the upload behind it), which these machines can't reach: every sign-in ends as when
// the service can't be reached, so credential checks and user-id queries are refused.
using System.Net;

namespace AlnoZa.YouTubeUploader
{
    internal static class UploaderService
    {
        /// <summary>The account's YouTube user id; a WebException when the service can't be reached.</summary>
        public static string SignIn(string userName, string password)
        {
            throw new WebException("The YouTube sign-in service can't be reached.", WebExceptionStatus.NameResolutionFailure);
        }
    }
}
