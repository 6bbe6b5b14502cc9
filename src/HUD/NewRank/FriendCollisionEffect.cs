/*
 * Makes a friend's rank marker fly off when it is hit. A single trigger gives it an upward-biased
 * velocity. Each frame then applies gravity and spins the marker about z, in a direction taken
 * from the hit's x. It is destroyed once it leaves an approximate screen rectangle in NGUI units.
 */
using UnityEngine;


namespace Fenrivel.HUD.NewRank
{
   public class FriendCollisionEffect : MonoBehaviour
   {
      private enum ERotateDirection
      {
         LEFT = 1,
         RIGHT = -1
      }

      public bool m_alreadyTrigger { get { return _alreadyTrigger; } }

      [SerializeField]
      private float _rotationSpeed = 20.0f;
      [SerializeField]
      private float _gravity = -9.8f;
      [SerializeField]
      private float _bounceFactor = 1.0f;

      private ERotateDirection _rotationDirection;
      private bool _alreadyTrigger;
      private Vector3 _bounceSpeed;
      private Vector2 _nguiScreenSize;
      private Transform _cachTransform;

      /// <summary>
      /// Keeps the spin speed non-negative and gravity non-positive, so only the enum sets the spin
      /// direction and gravity always pulls toward negative y.
      /// </summary>
      void OnValidate()
      {
         _rotationSpeed = Mathf.Abs(_rotationSpeed);
         _gravity = -Mathf.Abs(_gravity);
      }

	   // Use this for initialization
	   void Awake ()
      {
         _alreadyTrigger = false;
         _cachTransform = transform;
	   }

      void Start()
      {
         UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
         // Screen width in NGUI units: a 1920x1080 screen with an active height of 720 gives 1280
         // by 720.
         _nguiScreenSize = new Vector2((float)Screen.width / (float)Screen.height * uiRoot.activeHeight, (float)uiRoot.activeHeight);
      }

      /// <summary>
      /// One-shot, so later calls are ignored. Non-negative x spins RIGHT, a negative z angle. y is
      /// raised to at least 10 before scaling, so (-3, 4, 0) at factor 1 becomes (-3, 10, 0) and
      /// spins LEFT.
      /// </summary>
      public void TriggerCollisionEffect(Vector3 bounceSpeed)
      {
         if (!_alreadyTrigger)
         {
            _alreadyTrigger = true;

            if (bounceSpeed.x >= 0)
            {
               _rotationDirection = ERotateDirection.RIGHT;
            }
            else
            {
               _rotationDirection = ERotateDirection.LEFT;
            }

            if (bounceSpeed.y < 10)
            {
               bounceSpeed.y = 10;
            }
            _bounceSpeed = bounceSpeed * _bounceFactor;
         }
      }

      private bool ApproximateCheckIfOutOfCamera()
      {
         Vector3 pos = _cachTransform.localPosition;
         // Compares the local position against the full width and the full height on either side
         // of zero.
         if (pos.x > _nguiScreenSize.x || pos.x < -_nguiScreenSize.x
            || pos.y > _nguiScreenSize.y || pos.y < -_nguiScreenSize.y)
         {
            return true;
         }
         return false;
      }
	   // Update is called once per frame
	   void Update ()
      {
         if (_alreadyTrigger)
         {
            // Half the frame's gravity is added before moving and half after. With gravity -9.8
            // and a 0.1 s frame, each half is -0.49, so a y speed of 10 moves the marker up 0.951
            // and ends at 9.02.
            Vector3 frameGravity = new Vector3(0, _gravity * 0.5f * Time.deltaTime, 0);
            Vector3 newSpeed = _bounceSpeed + frameGravity;

            _cachTransform.localPosition = _cachTransform.localPosition + (newSpeed) * Time.deltaTime;
            _bounceSpeed = newSpeed + frameGravity;

            _cachTransform.Rotate(new Vector3(0, 0, _rotationSpeed * (int)_rotationDirection * Time.deltaTime), Space.Self);

            if (ApproximateCheckIfOutOfCamera())
            {
               this.enabled = false;
               Destroy(gameObject);
            }
         }
	   }
   }
}
