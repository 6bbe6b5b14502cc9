/*
 * Holds the review prompt's tunable values as a Unity asset. These are the play time in seconds to
 * accumulate, the popup prefab to instantiate, three store link strings, and the scene names that
 * decide where time counts and where the popup may appear. The properties only return the
 * serialized fields.
 */
using UnityEngine;
using Fenrivel.HUD.GameReview;
namespace Fenrivel.GameReview
{
    public class GameReviewConfig : ScriptableObject
    {
        [SerializeField] private float _playTimeSecondCondition = 600f;
        [SerializeField]                        GameReviewPopup _popupPrefab;
        [SerializeField]                        string          _iOS7orHigherVersionLink;
        [SerializeField]                        string          _iOS7LowerVersionLink;
        [SerializeField]                        string          _androidLink;
        /// <summary>
        /// Serialized but hidden from the default inspector; GameReviewManager compares it by exact
        /// string equality with the loaded scene name.
        /// </summary>
        [SerializeField, HideInInspector]       string          _showingReviewPopupScene = string.Empty;
        /// <summary>
        /// Defaults to null, but UpdateSceneBoolean reads its Length, so the asset must hold an
        /// array, even an empty one.
        /// </summary>
        [SerializeField, HideInInspector]       string[]        _playingScenes           = null;

        public float m_playTimeSecondCondition { get { return this._playTimeSecondCondition; } }
        public GameReviewPopup m_popupPref { get { return this._popupPrefab; } }
        public string m_iOS7orHigherVersionLink { get { return this._iOS7orHigherVersionLink; } }
        public string m_iOS7LowerVersionLink { get { return this._iOS7LowerVersionLink; } }
        public string m_androidLink { get { return this._androidLink; } }
        public string m_showingReviewPopupScene { get { return this._showingReviewPopupScene; } }
        public string[] m_playingScenes { get { return this._playingScenes; } }
    }
}
