/*
 * A rank badge with a profile picture and a rank label that can move under physics and destroys
 * itself once it leaves the screen. Awake caches the transform, collects every child widget for
 * OffsetDepth and builds a screen rectangle centred on the origin. Start measures the badge's
 * widget bounds once, and Update tests them against that rectangle every frame. An explosion drop
 * is only kept when it sits on the badge's own GameObject.
 */
namespace Fenrivel.HUD.NewRank {
	using UnityEngine;

	public class PlayerNewRankHUD : MonoBehaviour {
		[SerializeField] private UITexture _profilePicture;
		[SerializeField] private UILabel _rankLabel;
		[SerializeField] private Rigidbody _rigidBody;

		public Texture2D m_profilePicture
		{
			get { return this._profilePicture.mainTexture as Texture2D; }
			set { this._profilePicture.mainTexture = value; }
		}

		public int m_rank
		{
			get
			{ 
				int rank;
				// The rank is read back by parsing the label, and text that is not an integer
				// yields 0.
				int.TryParse(this._rankLabel.text, out rank);
				return rank; 
			}
			set
			{
				this._rankLabel.text = value.ToString();
			}
		}

		public Rigidbody m_rigidBody
		{
			get { return this._rigidBody; }
		}


		private Transform _cachTransform;
		[SerializeField] private PlayerRankExplosionDrop _explosionDrop;
		private UIWidget[] _childWidgets;

		[SerializeField] private bool _destroyWhenOutsideScreen = true;
		private Bounds _screenWorldBound;

		private Vector3 _widgetSize;

		public Transform m_cachTransform
		{
			get { return this._cachTransform; }
		}

		public PlayerRankExplosionDrop m_explosionDrop
		{
			get { return this._explosionDrop; }
		}

		public bool m_canThisRankExplode
		{
			get { return this._explosionDrop != null; }
		}

		public int m_childWidgetCount
		{
			get { return this._childWidgets.Length; }
		}

		private void OnValidate()
		{
			// Clearing a drop that belongs to another object means m_canThisRankExplode is true
			// only for a drop on this badge.
			if(this._explosionDrop != null && this._explosionDrop.gameObject != gameObject)
			{
				this._explosionDrop = null;
			}
		}

		private void Awake()
		{
			this._cachTransform = transform;
			// The rectangle is 2 units high and 2 times the aspect ratio wide. At 1920x1080 it is
			// about 3.56 by 2, with zero depth.
			this._screenWorldBound = new Bounds(Vector3.zero, new Vector3((2.0f * Screen.width) / Screen.height, 2.0f, 0.0f));

			Component[] labels = this.GetComponentsInChildren(typeof(UIWidget));
			this._childWidgets = new UIWidget[labels.Length];

			for(int i = 0; i < this._childWidgets.Length; ++i)
			{
				this._childWidgets[i] = labels[i] as UIWidget;
			}
		}

		private void Start()
		{
			Bounds bound = NGUIMath.CalculateAbsoluteWidgetBounds(this._cachTransform);
			this._widgetSize = bound.size;
		}

		private void Update()
		{
			if(this._destroyWhenOutsideScreen)
			{
				// The box is padded by width plus height on each axis, so the badge is removed
				// only when it is well past the edge. A 0.4 by 0.2 badge is tested as a 1.0 by 0.8
				// box, and the extra 100 on z lets that box reach the rectangle's zero depth.
				float multiplyWHRoot = this._widgetSize.x + this._widgetSize.y;
				Bounds widgetBound = new Bounds(this._cachTransform.position, this._widgetSize + new Vector3(multiplyWHRoot, multiplyWHRoot, 100));
				if(!this._screenWorldBound.Intersects(widgetBound))
				{
					Destroy(this.gameObject);
				}
			}
		}

		public void OffsetDepth(int depth)
		{
			for(int i = 0; i < this._childWidgets.Length; ++i)
			{
				// The offset is added to each widget's current depth rather than replacing it, so
				// two calls with 5 shift every depth by 10.
				this._childWidgets[i].depth += depth;
			}
		}
	}
}
