using System;

namespace AlnoZa.YouTubeUploader
{
    /// <summary>
    /// The YouTube account given to the uploader was refused: Code tells why, ExtendedErrorMessage
    /// carries the service's own words when it gave any.
    /// </summary>
    public class YouTubeCredentialsException : Exception
    {
        public enum ErrorCode
        {
            ErrorEmptyUserName,
            ErrorEmptyPassword,
            ErrorWrongUserName,
            ErrorWrongPassword,
            ErrorEmptyChannelName,
            ErrorWrongChannelName,
            ErrorCreatingChannel,
            ErrorNotWorkingAccount,
            ErrorInvalidAuthToken,
            ErrorAccountDisabled,
            ErrorCaptchaRequired,
            ErrorTermsNotAgreed
        }

        public YouTubeCredentialsException(ErrorCode code, string message, string extendedErrorMessage = "")
            : base(message)
        {
            Code = code;
            ExtendedErrorMessage = extendedErrorMessage ?? "";
        }

        public ErrorCode Code { get; private set; }

        public string ExtendedErrorMessage { get; private set; }
    }
}
