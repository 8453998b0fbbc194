/*
 * Defines numeric error codes grouped by source (HTTP, video info, video session, WinInet) and
 * maps a component's raw code onto that set. The static constructor sets three range bases, and
 * ComponentErrorToInternalError reads them to pass whole ranges through unchanged. Only after that
 * does it keep specific listed codes, and any other code becomes UnknownError.
 */
using System.Runtime.CompilerServices;

namespace FreeAllDownload
{
    public abstract class VssErrCodes
    {
        public const uint Success = 0;
        public const uint UnknownError = 1;

        // HTTP support common error codes
        public const uint ERROR_HTTP_BAD_REQUEST = 400;
        public const uint ERROR_HTTP_NOT_FOUND = 404;

        // YouTubeResources error codes
        public const uint GetVideoInfoFailed = 1000;
        public const uint MustBeLoggedInToGetVideo = 1001;
        public const uint VideoIsUnavailable = 1002;
        public const uint VideoIsPaid = 1003;
        public const uint UnsupportedUrl = 1005;
        public const uint NotAvailableInYourCountry = 1006;
        public const uint VideoRemovedByUser = 1007;
        public const uint VideoIsPrivate = 1008;
        public const uint VideoNoLongerAvailable = 1009;

        // VideoSession error codes
        public const uint AgeRestrictedContent = 3000;
        public const uint EnterVerificationCode = 3001;
        public const uint ProtocolNotSupported = 4000;
        public const uint RtmpNotSupported = 4001;
        public const uint AdobePluginMissed = 4002;
        public const uint SignatureNotFound = 4003;

        /// <summary>
        /// This one is declared as int. Its value, 825, lies in the HTTP pass-through range, so the
        /// mapper returns it unchanged.
        /// </summary>
        public const int ProbablyMustBeLoggedInToGetRtmpVideo = 825;

        // WinInet specific error codes
        public const uint ERROR_INTERNET_TIMEOUT = 12002;
        public const uint ERROR_INTERNET_LOGIN_FAILURE = 12015;
        public const uint ERROR_INTERNET_CONNECTION_ABORTED = 12030;


        /// <summary>
        /// These bases are public and mutable, so reassigning one moves the matching pass-through
        /// range in ComponentErrorToInternalError.
        /// </summary>
        public static uint HttpErrorCodeBase;
        public static uint DvsErrorCodeBase;
        public static uint WinInetErrorCodeBase;

        /// <summary>
        /// DvsErrorCodeBase takes GetVideoInfoFailed (1000), which makes the HTTP range 100 to 999
        /// inclusive, covering 400 and 404.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static VssErrCodes()
        {
            HttpErrorCodeBase = 100;

            DvsErrorCodeBase = GetVideoInfoFailed;

            WinInetErrorCodeBase = 12000;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint ComponentErrorToInternalError(uint errorCode)
        {
            if (errorCode >= 103000 && errorCode <= 105000)
                return errorCode;

            if (errorCode >= HttpErrorCodeBase && errorCode < DvsErrorCodeBase)
                return errorCode;

            // Every code from 12000 upward, including WinInet codes such as 12030, is returned
            // unchanged.
            if (errorCode >= WinInetErrorCodeBase)
                return errorCode;

            uint e = errorCode;

            // Above 1009, only the four listed session codes are kept. For example, 3001 stays
            // 3001, while 4002, 4003 or 2000 become UnknownError.
            if (e > VideoNoLongerAvailable)
            {
                switch (e)
                {
                    case AgeRestrictedContent:
                        return AgeRestrictedContent;
                    case EnterVerificationCode:
                        return EnterVerificationCode;
                    case ProtocolNotSupported:
                        return ProtocolNotSupported;
                    case RtmpNotSupported:
                        return RtmpNotSupported;
                }
                return UnknownError;
            }

            // The codes left are 0 to 99 and 1000 to 1009, and only listed ones are kept. So 50,
            // 1004 and UnsupportedUrl (1005) all map to UnknownError.
            switch (e)
            {
                case Success:
                    return Success;
                case UnknownError:
                    return UnknownError;
                case GetVideoInfoFailed:
                    return GetVideoInfoFailed;
                case MustBeLoggedInToGetVideo:
                    return MustBeLoggedInToGetVideo;
                case VideoIsUnavailable:
                    return VideoIsUnavailable;
                case VideoIsPaid:
                    return VideoIsPaid;
                case NotAvailableInYourCountry:
                    return NotAvailableInYourCountry;
                case VideoRemovedByUser:
                    return VideoRemovedByUser;
                case VideoIsPrivate:
                    return VideoIsPrivate;
                case VideoNoLongerAvailable:
                    return VideoNoLongerAvailable;
            }
            return UnknownError;
        }
    }
}
