namespace AlnoZa.YouTubeUploader
{
    /// <summary>
    /// Uploads videos to a YouTube account through the uploader's web service (UploaderService)
    /// and checks the account's credentials before.
    /// </summary>
    public class Uploader
    {
        private volatile bool cancelled;

        /// <summary>Stops the upload under way; it ends as cancelled.</summary>
        public void Cancel()
        {
            cancelled = true;
        }

        /// <summary>
        /// Signs in with the account; a YouTubeCredentialsException tells why the account was
        /// refused, other exceptions that the service could not be asked.
        /// </summary>
        public static void CheckUserCredentials(string userName, string password)
        {
            QueryYoutubeUserId(userName, password);
        }

        /// <summary>The YouTube user id of the account, after signing in as in CheckUserCredentials.</summary>
        public static string QueryYoutubeUserId(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName))
                throw new YouTubeCredentialsException(YouTubeCredentialsException.ErrorCode.ErrorEmptyUserName, "The user name is empty.");
            if (string.IsNullOrEmpty(password))
                throw new YouTubeCredentialsException(YouTubeCredentialsException.ErrorCode.ErrorEmptyPassword, "The password is empty.");
            // An account name (a YouTube user name or an e-mail address) has no blanks.
            if (userName.Trim().IndexOfAny(new[] { ' ', '\t' }) >= 0)
                throw new YouTubeCredentialsException(YouTubeCredentialsException.ErrorCode.ErrorWrongUserName,
                    "The user name is not a YouTube account name.", userName);
            return UploaderService.SignIn(userName.Trim(), password);
        }
    }
}
