/*
 * Plays two alpha tweens back to back as a splash, then starts the Facebook login popup sequence.
 * A cancel, success or failure result brings up the loading screen, and once that has faded in the
 * title scene is loaded. m_finishSplash and me_onFinishSplash let other code learn when the second
 * tween has ended.
 */
using UnityEngine;
using Fenrivel.HUD.Facebook;
using Fenrivel.HUD.Loading;
using Fenrivel.Factory;
using Fenrivel.GameService;
using Fenrivel.Scene;
using Fenrivel.Audios;
using Fenrivel.Facebook;
using Fenrivel.AWS;
using Fenrivel.HUD;
using Fenrivel.Audios;
using Fenrivel.Setting;
using Fenrivel.GameLocalization;
using Fenrivel.Events;


namespace Fenrivel.HUD.SplashScreen
{
    public class SplashScreenHUD : MonoBehaviour
    {
        public TweenAlpha m_firstTweenAlpha;
        public TweenAlpha m_secondTweenAlpha;

        public event System.Action me_onFinishSplash;
        public bool m_finishSplash { get; private set; }

        [SerializeField]
        private LoadingSceneHUD _loadingSceneHUD;

        [SerializeField]
        private PopupManager _popupManager;

        private FacebookHUDPopupManager _fbHUDPopupManager;

        private void Awake()
        {
            m_finishSplash = false;
            // Both tweens report to one handler, which tells them apart by reference.
            m_firstTweenAlpha.onFinished = OnTweenFinish;
            m_secondTweenAlpha.onFinished = OnTweenFinish;
        }

        private void Start()
        {
            // Must be initialized before the Facebook popup helper is built on it.
            _popupManager.Initialize();

            FacebookManager facebookManager = ApplicationFactory.GetFacebookManager();
            AWSElasticBeanStalk awsElasticBeanStalk = ApplicationFactory.GetAWSElasticBeanStalk();
            facebookManager.Initialize(awsElasticBeanStalk);

            _fbHUDPopupManager = new FacebookHUDPopupManager(ApplicationFactory.GetOtherSetting(),
                _popupManager, 
                facebookManager, 
                awsElasticBeanStalk);
            _fbHUDPopupManager.me_onFBLoginResult += OnFBLoginResult;

            _loadingSceneHUD.me_onFinishFadeIn += OnFinishFadeInLoading;
        }

        private void OnFBLoginResult(EFBLoginResult loginResult)
        {
            // Any of these three results moves on to the title scene; other results leave the
            // splash waiting.
            if (loginResult == EFBLoginResult.CANCLE ||
                loginResult == EFBLoginResult.SUCCESS ||
                loginResult == EFBLoginResult.FAIL)
            {
                _loadingSceneHUD.Show();
            }
        }

        private void OnFinishFadeInLoading()
        {
            // Unsubscribed first so that a later fade-in of the same loading screen cannot trigger
            // a second scene load.
            _loadingSceneHUD.me_onFinishFadeIn -= OnFinishFadeInLoading;

            // Load title scene.
            Application.LoadLevel(SceneCollection.TitleScene);
        }

        private void OnTweenFinish(UITweener tweener)
        {
            if (tweener == m_firstTweenAlpha)
            {
                // Ending the first tween switches on the second tween's object; any other tweener
                // reporting here counts as the second and ends the splash.
                m_secondTweenAlpha.gameObject.SetActive(true);
            }
            else
            {
                m_finishSplash = true;

                if (me_onFinishSplash != null)
                    me_onFinishSplash();

                _fbHUDPopupManager.StartFacebookLoginPopupSequence();
            }
        }

        private void Update()
        {
            // Pumped every frame so the login popup sequence can advance.
            _fbHUDPopupManager.Update();
        }

        private void OnDestroy()
        {
            _fbHUDPopupManager.OnDestroy();
        }

    }
}
