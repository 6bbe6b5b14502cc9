using UnityEngine;

namespace Fenrivel.HUD
{
    public class ContactButton : MonoBehaviour
    {
        bool leftApp;

        /// <summary>
        /// Tries the native app scheme first, then falls back to the website if the app did not
        /// take focus within a second.
        /// </summary>
        System.Collections.IEnumerator OpenFacebookPage()
        {            
            string fb_scheme = "fb://page/YOUR_PAGE_ID";
            Application.OpenURL(fb_scheme);
            yield return new WaitForSeconds(1);
            
            //If leftApp is false, means the other application is not installed.
            if (leftApp)
            {
                leftApp = false;
                yield break;
            }
            //Open base page on web browser.
            Application.OpenURL("https://www.facebook.com/examplestudio");
        }

        /// <summary>
        /// Any pause in that second is taken to mean the app opened; the flag is cleared after use.
        /// </summary>
        void OnApplicationPause()
        {
            leftApp = true;
        }

        void OnClick()
        {
            StartCoroutine(OpenFacebookPage());
        }        
    }
}
