/*
 * Caches profile pictures for many Facebook users, keyed by user ID, and fetches each missing one
 * through an FBRequestProfilePicture at a fixed requested size (64×64 by default). As each request
 * finishes, its ID leaves the waiting set and goes into either the picture dictionary or the error
 * set. The finish-all event fires whenever the waiting set becomes empty. Requests are sent only
 * while the FacebookManager reports m_isLogin. Destroy frees the cached textures and puts the
 * object into a dead state, where queries return false, event subscriptions are ignored, and late
 * responses only free their textures.
 */
namespace Fenrivel.Facebook
{
    using Fenrivel.Facebook.Request;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class FacebookProfilePictureCollection
    {
        /// <summary>
        /// IDs with a request in flight.
        /// </summary>
        private HashSet<string> m_idWaitingProfilePictureRequests;
        /// <summary>
        /// IDs whose last request failed, kept until RetryRequestThatHaveError runs.
        /// </summary>
        private HashSet<string> m_idErrorRequest;
        private Dictionary<string, Texture2D> m_profilePictureCollection;
        private int m_profileWidth;
        private int m_profileHeight;
        private FacebookManager m_facebookManager;

        // Callback...
        private Action<FacebookProfilePictureCollection> _onFinishAllRequest;

        public event Action<FacebookProfilePictureCollection> me_onFinishAllRequest
        {
            add
            {
                // After Destroy, both add and remove are ignored, so no handler can be attached to
                // a dead collection.
                if (m_isBeingDestroy)
                {
                    return;
                }

                this._onFinishAllRequest += value;
            }

            remove
            {
                if (m_isBeingDestroy)
                {
                    return;
                }

                this._onFinishAllRequest -= value;
            }
        }

        private OnResquestProfilePictureSuccess _onResquestProfilePictureSuccess;

        public event OnResquestProfilePictureSuccess me_onResquestProfilePictureSuccess
        {
            add
            {
                if (m_isBeingDestroy)
                {
                    return;
                }

                this._onResquestProfilePictureSuccess += value;
            }

            remove
            {
                if (m_isBeingDestroy)
                {
                    return;
                }

                this._onResquestProfilePictureSuccess -= value;
            }
        }

        private OnRequestProfilePictureError _onRequestProfilePictureError;

        public event OnRequestProfilePictureError me_onRequestProfilePictureError
        {
            add
            {
                if (m_isBeingDestroy)
                {
                    return;
                }

                this._onRequestProfilePictureError += value;
            }

            remove
            {
                if (m_isBeingDestroy)
                {
                    return;
                }

                this._onRequestProfilePictureError -= value;
            }
        }

        public bool m_isBeingDestroy { get; private set; }

        public bool m_isFinishAllRequestProfilePicture
        {
            get
            {
                if (m_isBeingDestroy)
                {
                    return false;
                }
                // Also true before any request is made; failed requests leave the waiting set,
                // so this can be true while some IDs still have no picture.
                return this.m_idWaitingProfilePictureRequests.Count == 0;
            }
        }

        public FacebookProfilePictureCollection(FacebookManager facebookManager)
            : this(facebookManager, 64, 64)
        {
        }

        public FacebookProfilePictureCollection(FacebookManager facebookManager, int profileWidth, int profileHeight)
        {
            this.m_profileWidth = profileWidth;
            this.m_profileHeight = profileHeight;
            this.m_idWaitingProfilePictureRequests = new HashSet<string>();
            this.m_idErrorRequest = new HashSet<string>();
            this.m_profilePictureCollection = new Dictionary<string, Texture2D>();
            this.m_isBeingDestroy = false;
            this.m_facebookManager = facebookManager;
        }

        public bool IsRequesting(string fbID)
        {
            if (m_isBeingDestroy)
            {
                return false;
            }

            return m_idWaitingProfilePictureRequests.Contains(fbID);
        }

        public bool HaveProfilePicture(string fbID)
        {
            if (m_isBeingDestroy)
            {
                return false;
            }

            return m_profilePictureCollection.ContainsKey(fbID);
        }

        public bool TryGetProfilePicture(string fbID, out Texture2D profilePicture)
        {
            if (m_isBeingDestroy)
            {
                profilePicture = null;
                return false;
            }

            return m_profilePictureCollection.TryGetValue(fbID, out profilePicture);
        }

        public void RequestProfilePicture(string fbID)
        {
            if (m_isBeingDestroy)
            {
                return;
            }

            if (!m_facebookManager.m_isLogin)
            {
                return;
            }

            // Only IDs already cached are skipped. An ID already in flight is requested again,
            // while the waiting set still holds it once and the first response removes it.
            if (!m_profilePictureCollection.ContainsKey(fbID))
            {
                m_idWaitingProfilePictureRequests.Add(fbID);
                FBRequestProfilePicture bRequest = FBRequestFactory.BuildFBRequestProfilePicture(
                    m_facebookManager,
                    m_profileWidth,
                    m_profileHeight,
                    fbID,
                    this.OnFinishLoadProfilePicture
                );
                bRequest.StartRequest();
            }
        }

        /// <summary>
        /// Re-requests each failed ID, then empties the set. An ID that RequestProfilePicture skips
        /// because the manager is not logged in is still dropped from the set by the Clear.
        /// </summary>
        public void RetryRequestThatHaveError()
        {
            foreach (string idThatHaveError in m_idErrorRequest)
            {
                RequestProfilePicture(idThatHaveError);
            }
            m_idErrorRequest.Clear();
        }

        private void OnFinishLoadProfilePicture(FBRequestError? error, string userID, Texture2D profilePicture)
        {
            // A response that arrives after Destroy has nowhere to be stored, so its texture is
            // freed.
            if (m_isBeingDestroy)
            {
                GameObject.Destroy(profilePicture);
                return;
            }

            if (error == null)
            {
                m_idWaitingProfilePictureRequests.Remove(userID);
                // The indexer overwrites any entry already stored for this ID.
                m_profilePictureCollection[userID] = profilePicture;

                if (_onResquestProfilePictureSuccess != null)
                {
                    _onResquestProfilePictureSuccess(this, userID, profilePicture);
                }

                // The finish-all event fires every time the last pending request completes,
                // whether it succeeded or failed, so it can fire more than once over the
                // collection's life.
                if (m_isFinishAllRequestProfilePicture)
                {
                    if (_onFinishAllRequest != null)
                    {
                        _onFinishAllRequest(this);
                    }
                }
            }
            else
            {
                m_idWaitingProfilePictureRequests.Remove(userID);
                // Every failure is logged for retry, whether or not an error listener exists.
                m_idErrorRequest.Add(userID);
                if (_onRequestProfilePictureError != null)
                {
                    _onRequestProfilePictureError(this, userID, error.Value);
                }

                if (m_isFinishAllRequestProfilePicture)
                {
                    if (_onFinishAllRequest != null)
                    {
                        _onFinishAllRequest(this);
                    }
                }
            }
        }

        private void Assert()
        {
        }

        public void Destroy()
        {
            if (m_isBeingDestroy)
            {
                return;
            }

            // Set first, so every public member and any late callback sees the dead state.
            this.m_isBeingDestroy = true;

            m_idWaitingProfilePictureRequests.Clear();
            if (m_profilePictureCollection.Count > 0)
            {
                foreach (Texture2D texture in m_profilePictureCollection.Values)
                {
                    GameObject.Destroy(texture);
                }
            }

            _onFinishAllRequest = null;
            _onRequestProfilePictureError = null;
            _onResquestProfilePictureSuccess = null;

            // From here on the waiting set and the picture dictionary are null, which is why the
            // other members check m_isBeingDestroy before using them.
            m_profilePictureCollection.Clear();
            m_profilePictureCollection = null;
            m_idWaitingProfilePictureRequests = null;
        }
    }

}
