/*
 * Keeps one scene manager alive across scene loads, tracks the current and previous scene names
 * with a back-navigation history, and carries tagged messages from one scene into another. Awake
 * keeps the first instance and destroys any later copy. LoadPreviousScene sets a flag that the
 * next OnLevelWasLoaded reads to pop the history instead of pushing to it. OnLevelWasLoaded also
 * drops every message whose destination is the scene just left, so a message lives through the
 * load into its destination and is discarded when that scene is exited.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fenrivel.Scene
{
    public class SceneManager : MonoBehaviour
    {
        private string _currentScene;
        private string _previousScene;
        /// <summary>
        /// Stack of scenes to return to; the last entry is the target of LoadPreviousScene.
        /// </summary>
        private List<string> _previousSceneHistory = new List<string>();
        private Dictionary<string, SceneMessage> _sceneMessages;
        /// <summary>
        /// True between a LoadPreviousScene call and the next OnLevelWasLoaded, so that load pops
        /// the history instead of pushing.
        /// </summary>
        private bool _useBackToPrevious;
        private static SceneManager _sceneManager;

        public string m_currentScene { get { return _currentScene; } }
        public string m_previousScene { get { return _previousScene; } }

        #region callback function
        private void Awake()
        {
            // A second manager arriving with a newly loaded scene removes itself, so only the
            // first instance and its history persist.
            if (_sceneManager != null)
            {
                GameObject.Destroy(this.gameObject);
                return;
            }

            _sceneManager = this;
            GameObject.DontDestroyOnLoad(this.gameObject);

            _sceneMessages = new Dictionary<string, SceneMessage>();

            _currentScene = Application.loadedLevelName;
        }

        private void OnDestroy()
        {
            // Only the surviving instance clears the static reference; a duplicate destroyed in
            // Awake leaves it untouched.
            if (_sceneManager == this)
                _sceneManager = null;
        }

        private void OnLevelWasLoaded()
        {
            // Forward navigation pushes the scene being left; a back navigation pops the entry it
            // just loaded. Example: A→B→C gives history [A, B], and going back from C loads B and
            // leaves [A].
            if (_useBackToPrevious == false)
            {
                _previousSceneHistory.Add(_currentScene);
            }
            else
            {
                if (_previousSceneHistory.Count > 0)
                {
                    _previousSceneHistory.RemoveAt(_previousSceneHistory.Count - 1);
                }
            }
            _useBackToPrevious = false;

            // _currentScene is still the scene being left here, so leaving the main menu empties
            // the history.
            if (_currentScene == SceneCollection.NewMainMenuScene)
            {
                _previousSceneHistory.Clear();
            }

            Factory.GameSceneFactory.ClearAllObjects();

            // The old name must be saved before _currentScene is overwritten, or the previous
            // scene is lost.
            _previousScene = _currentScene;

            _currentScene = Application.loadedLevelName;

            if (_sceneMessages != null && _sceneMessages.Count>0)
		    {
		        // The keys are copied first because removing entries while enumerating the
		        // dictionary itself would throw.
		        List<string>  keyList = new  List<string>(_sceneMessages.Keys);
		        
                for (int i = 0; i < keyList.Count; i++)
                {
                    // Example: StoreMessage("score", "Result", x) in scene Game survives loading
                    // Result, because the previous scene is Game; it is removed once Result is
                    // left.
                    if(_sceneMessages[keyList[i]].m_destinationScene == _previousScene)
                    {
                        _sceneMessages.Remove(keyList[i]);
                    }
                }
		    }
        }
        #endregion
        
        public object GetMessage(string tag)
        {
            if (_sceneMessages.ContainsKey(tag))
                return _sceneMessages[tag].m_message;

            return null;
        }

        public void LoadPreviousScene()
        {
            // With no history, back navigation falls back to the main menu.
            if (_previousSceneHistory.Count == 0)
            {
                Application.LoadLevel(SceneCollection.NewMainMenuScene);
            }
            else
            {
                string previousScene = _previousSceneHistory[_previousSceneHistory.Count - 1];
                Application.LoadLevel(previousScene);
            }

            _useBackToPrevious = true;
        }

        public void StoreMessage(string tag, string destinationScene, object input)
        {
            // An existing message under the same tag is replaced.
            _sceneMessages[tag] = new SceneMessage(input, destinationScene);
        }
        #region
        /// <summary>
        /// Pairs a stored payload with the scene name at which it may be discarded.
        /// </summary>
        struct SceneMessage
        {
            public object m_message;
            public string m_destinationScene;

            public SceneMessage(object message, string destinationScene)
            {
                m_message = message;
                m_destinationScene = destinationScene;
            }
        }
        #endregion
    }

}
