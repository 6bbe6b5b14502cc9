namespace NativeDialogModes
{
    public enum eModes
    {
        WEBVIEW_DIALOG_MODE = 0,            // pop open a fullscreen dialog displaying the facebook webpage
        FAST_APP_SWITCH_SHARE_DIALOG = 1,   // looks like a pop open dialog using the native allowed app on the device
    }
}
