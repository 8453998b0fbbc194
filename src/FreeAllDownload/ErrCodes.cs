/*
 * Network error codes, where 103006 and 103007 are the base plus 6 and 7.
 */
namespace FreeAllDownload
{
    public enum ErrCodes
    {
        ERR_NETWORK_ERROR_BASE = 103000,
        ERR_COULDNT_RESOLVE_HOST = 103006,
        ERR_COULDNT_CONNECT = 103007
    };
}
