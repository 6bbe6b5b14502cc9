/*
 * Handles the player's death. It sends the death event, knocks the bike over, and optionally swaps
 * the animated body for a ragdoll copy posed like it. A small state machine then tracks the death
 * until revival. With a death animation the state is PLAY_ANIM until the ragdoll reports it has
 * finished, then WAIT_FOR_REVIVE; with NONE it waits directly. Reset and Revive return the state
 * to NONE and undo the body swap, and Update must run each frame for PLAY_ANIM to end.
 */
using Fenrivel.Events;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.BikePlayer
{
    public class PlayerDeadManager
    {
        #region Contant

        private enum EState
        {
            NONE,
            PLAY_ANIM,
            WAIT_FOR_REVIVE
        }

        #endregion

        #region Dead Event
        public event System.Action me_OnDead;
        #endregion

        #region Runtime Variable
        private Transform _aliveAnimationRoot;
        private Transform _deadAnimationRoot;
        private Transform _deadBodyTransform;
        private Transform _aliveBodyTransform;
        private SkinnedMeshRenderer[] _aliveSkinMeshes;
        private Animator _playerDeadAnimator;
        private EState _state;
        private EDeadAnimation _currentDeadAnim;
        private EventMonoBehavior _eventBehaviour;
        private BikeController _bikeController;
        private int _deadNormalHash;
        private PlayerRagdoll _playerRagDoll;
        #endregion

        public PlayerDeadManager(Transform aliveAnimationRoot, Transform deadAnimationRoot, SkinnedMeshRenderer[] aliveSkinMeshes,
            Transform deadBodyTransform, Transform aliveTransform, Animator playerDeadAnimator, PlayerRagdoll playerRagdoll, EventMonoBehavior eventBehaviour,
            BikeController bikeController) 
        {
            this._aliveAnimationRoot = aliveAnimationRoot;
            this._deadAnimationRoot = deadAnimationRoot;
            this._aliveSkinMeshes = aliveSkinMeshes;
            this._state = EState.NONE;
            this._currentDeadAnim = EDeadAnimation.NONE;

            this._eventBehaviour = eventBehaviour;
            this._bikeController = bikeController;
            this._eventBehaviour = eventBehaviour;

            this._deadBodyTransform = deadBodyTransform;
            this._playerDeadAnimator = playerDeadAnimator;
            this._playerDeadAnimator.enabled = false;

            this._aliveBodyTransform = aliveTransform;

            this._deadNormalHash = Animator.StringToHash("DeadNormal");

            this._playerRagDoll = playerRagdoll;
        }

        /// <summary>
        /// True in both PLAY_ANIM and WAIT_FOR_REVIVE.
        /// </summary>
        public bool m_IsDead
        {
            get { return _state != EState.NONE; }
        }

        public bool m_IsPlayingDeadAnim
        {
            get { return m_IsDead && _currentDeadAnim != EDeadAnimation.NONE; }
        }

        /// <summary>
        /// Order: the event goes out first, so listeners such as PlayerAnimation raise Fall. The
        /// bike then falls with the impact data, the body is swapped, and me_OnDead subscribers run
        /// last.
        /// </summary>
        public void Dead(Vector3 impactForce, Vector3 impactPoint, Vector3 colliderPos, Collider collider, EDeadAnimation deadAnimationType)
        {
            _eventBehaviour.SendEvent(EMTBEventType.BIKE_DEAD);

            _bikeController.Fall(impactForce, impactPoint, colliderPos, collider);
            
            this.PlayDeadAnimation(deadAnimationType);

            if (me_OnDead != null)
            {
                me_OnDead();
            }
        }

        /// <summary>
        /// Same sequence as the impact overload, but the bike falls without force or contact data.
        /// </summary>
        public void Dead(EDeadAnimation deadAnimationType)
        {
            _eventBehaviour.SendEvent(EMTBEventType.BIKE_DEAD);

            _bikeController.Fall();

            this.PlayDeadAnimation(deadAnimationType);

            if (me_OnDead != null)
            {
                me_OnDead();
            }
        }

        private int GetIntHash(EDeadAnimation deadAnimationType)
        {
            // Only DIE_NORMAL maps to an animator parameter; every other type yields 0.
            switch (deadAnimationType)
            {
                case EDeadAnimation.DIE_NORMAL:
                    return _deadNormalHash;
                default:
                    return 0;
            }
        }

        public void Reset()
        {
            this._state = EState.NONE;

            // For any recorded type other than NONE, including KILL_BY_BEAST, the dead body is
            // hidden, the alive meshes are re-enabled and the mapped bool is cleared.
            if (this._currentDeadAnim != EDeadAnimation.NONE)
            {
                _deadBodyTransform.gameObject.SetActive(false);

                // Enable alive player skin mesh
                for (int i = 0; i < _aliveSkinMeshes.Length; i++)
                {
                    _aliveSkinMeshes[i].enabled = true;
                }

                _playerDeadAnimator.SetBool(this.GetIntHash(_currentDeadAnim), false);
            }

            this._currentDeadAnim = EDeadAnimation.NONE;
        }

        public void Revive()
        {
			Debug.Log ("Revive");
            // Reset runs before BIKE_REVIVED goes out, so listeners already see m_IsDead as false.
            this.Reset();
            
            _eventBehaviour.SendEvent(EMTBEventType.BIKE_REVIVED);

            _bikeController.ReviveBikeOnSpline();
        }

        private void PlayDeadAnimation(EDeadAnimation deadType)
        {
            if (deadType != EDeadAnimation.NONE)
            {
                _currentDeadAnim = deadType;
                _state = EState.PLAY_ANIM;

                // KILL_BY_BEAST still records the animation and enters PLAY_ANIM, but leaves the
                // alive body visible and starts no ragdoll.
                if (deadType != EDeadAnimation.KILL_BY_BEAST)
                {
                    _deadBodyTransform.position = _aliveBodyTransform.position;
                    _deadBodyTransform.rotation = _aliveBodyTransform.rotation;

                    // The pose is copied before the alive meshes are hidden and the dead body is
                    // shown, so the ragdoll starts from the rider's last animated pose.
                    this.CopyBoneTransform(_aliveAnimationRoot, _deadAnimationRoot);

                    // Disable alive player skin mesh
                    for (int i = 0; i < _aliveSkinMeshes.Length; i++)
                    {
                        _aliveSkinMeshes[i].enabled = false;
                    }

                    _deadBodyTransform.gameObject.SetActive(true);

                    _playerRagDoll.SwitchToRagdoll();
                }
            }
            else
            {
                _state = EState.WAIT_FOR_REVIVE;
            }
        }

        public void Update()
        {
            switch (_state)
            {
                // Only PLAY_ANIM advances here; WAIT_FOR_REVIVE holds until Reset or Revive.
                case EState.PLAY_ANIM:
                    if (_playerRagDoll.m_FinishPlayDead)
                    {
                        _state = EState.WAIT_FOR_REVIVE;
                    }
                    return;
            }
        }

        private struct TransformPair
        {
            public Transform m_from;
            public Transform m_to;

            public TransformPair(Transform from, Transform to)
            {
                m_from = from;
                m_to = to;
            }
        }

        private void CopyBoneTransform(Transform fromRoot, Transform toRoot)
        {
            // Breadth-first walk over the alive hierarchy, with RemoveAt(0) making the list a FIFO
            // queue. Each child is matched by name under the corresponding dead bone, and gets
            // world position and rotation plus local scale. Every alive bone's name must exist
            // under the matching dead parent.
            List<TransformPair> updatePair = new List<TransformPair>();
            updatePair.Add(new TransformPair(fromRoot, toRoot));

            while (updatePair.Count > 0)
            {
                TransformPair pair = updatePair[0];
                updatePair.RemoveAt(0);

                foreach (Transform child in pair.m_from)
                {
                    Transform desChild = pair.m_to.FindChild(child.name);
                    desChild.position = child.position;
                    desChild.rotation = child.rotation;
                    desChild.localScale = child.localScale;

                    if (child.childCount > 0)
                    {
                        updatePair.Add(new TransformPair(child, desChild));
                    }
                }
                pair.m_from = pair.m_to = null;
            }
        }
    }
}
