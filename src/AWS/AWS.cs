/*
 * Declares the authorization error codes and a callback type that reports a command string with
 * one of those codes.
 */
namespace Fenrivel.AWS
{
    public enum EAuthorizeError
    {
        NONE,
        FB_TOKEN_ERROR,
        DONT_HAVE_TOKEN_OR_ID
    }

    public delegate void D_OnAuthorizeError(string command, EAuthorizeError err);
}
