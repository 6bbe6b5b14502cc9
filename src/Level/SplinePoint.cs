/*
 * Snaps a level path marker onto the surface below it and draws editor gizmos for it.
 * AdjustPosition casts rays downward from the point and, failing that, from a quarter of its width
 * to each side; the first hit sets the height, raised by an amount chosen from the point type. The
 * begin/end state set by the public state methods only changes gizmo color. Once a snap succeeds
 * it is never redone for that object.
 */
using UnityEngine;

namespace Fenrivel.Level
{
public class SplinePoint:MonoBehaviour
{
	enum EState
	{
		IDLE,
		BEGIN_ACTIVE,
		END_ACTIVE,
	}

	public enum EPointType
	{
		TRAIL = 0,
		COIN,
		FIXED_COIN,
		ITEM,
		FIEXED_ITEM,
		COIN_2X_HEIGHT,
		SAFE_TRAIL,
		FIXED_COIN_2X_HEIGHT,
		ITEM_ENERGY_FOR_TUTORIAL,
	}

	public enum EOffsetRandomType
	{
		EORT_3_NONE = 0,
		EORT_3_NO_CENTER = 1,
		EORT_3_NO_LEFT = 2,
		EORT_3_NO_RIGHT = 3,
	}

	public enum ECoinLineNo
	{
		CL_1 = 0,
		CL_2 = 1,
		CL_3 = 2,
		CL_4 = 3,
	}

	/// <summary>
	/// Rays reach 5 units down, so a point more than that above the surface is not snapped.
	/// </summary>
	const float RAY_CAST_DISTANCE = 5f;
	const float COIN_HEIGHT_ABOVE_GROUND = 1.25f;
	const float COIN_2XHEIGHT_ABOVE_GROUND = 2.5f;
	const float ITEM_HEIGHT_ABOVE_GROUND = 1.75f;
	const float POINT_HEIGHT_ABOVE_GROUND = 1f;

	#region PUBLIC_VARIABLE
	public EOffsetRandomType m_offsetRandomType;
	public ECoinLineNo m_coinLineNo;
	public EPointType m_pointType;
	public float m_width;
	#endregion

	#region PRIVATE_VARIABLE
	EState _state;
	bool _alreadyAdjustPosition;
	#endregion

	#region PUBLIC_FUNCTION
	public Transform m_cachTransform
	{
		get;
		private set;
	}

	public Vector3 m_position {get {return m_cachTransform.position;}}
	#endregion

	#region PRIVATE_FUNCTION
	void Awake()
	{
		m_cachTransform = transform;
		_alreadyAdjustPosition = false;
	}

	/// <summary>
	/// Only y changes: items sit on the hit point, coins 1.25 above it, 2x coins 2.5, and every
	/// other type 1; a coin hitting y=3 ends at y=4.25.
	/// </summary>
	void SetSplinePointPosition(RaycastHit hitInfo)
	{
		float extraDistance = 1f;
		switch (m_pointType)
		{
		case EPointType.ITEM:
		case EPointType.FIEXED_ITEM:
			extraDistance = 0f;
			break;
		case EPointType.COIN:
		case EPointType.FIXED_COIN:
			extraDistance = COIN_HEIGHT_ABOVE_GROUND;
			break;
		case EPointType.COIN_2X_HEIGHT:
		case EPointType.FIXED_COIN_2X_HEIGHT:
			extraDistance = COIN_2XHEIGHT_ABOVE_GROUND;
			break;
		}

		Vector3 posY = m_cachTransform.position;
		posY.y = hitInfo.point.y + extraDistance;
		m_cachTransform.position = posY;
	}
	#endregion

	#region PUBLIC_FUNCTION

	/// <summary>
	/// If no ray hits, the flag stays false and the next call tries again.
	/// </summary>
	public void AdjustPosition()
	{
		if (_alreadyAdjustPosition) return;

		RaycastHit hitInfo = new RaycastHit();
		int layerMask;
		if (m_pointType == EPointType.TRAIL || m_pointType == EPointType.SAFE_TRAIL)
		{
			//only shoot on ground
			layerMask = (1 << LayerMask.NameToLayer("PlayerGround"))
						| (1 << LayerMask.NameToLayer("InvincibleHelper"));
		}
		else
		{
			//also include obstacle
			layerMask = (1 << LayerMask.NameToLayer("PlayerGround"))
				| (1 << LayerMask.NameToLayer("PlayerObstacle"))
				| (1 << LayerMask.NameToLayer("InvincibleHelper"));
		}
		// The centre ray goes first, then rays from -0.25 and +0.25 of m_width along local x; with
		// m_width 4 and unit scale they start 1 unit to either side.
		if (Physics.Raycast(m_cachTransform.position, Vector3.down, out hitInfo, RAY_CAST_DISTANCE, layerMask))
		{
			_alreadyAdjustPosition = true;
			SetSplinePointPosition(hitInfo);
		}
		else if (Physics.Raycast(m_cachTransform.TransformPoint(new Vector3(-0.25f * m_width, 0f, 0f)), Vector3.down, out hitInfo, RAY_CAST_DISTANCE, layerMask))
		{
			_alreadyAdjustPosition = true;
			SetSplinePointPosition(hitInfo);
		}
		else if (Physics.Raycast(m_cachTransform.TransformPoint(new Vector3(0.25f * m_width, 0f, 0f)), Vector3.down, out hitInfo, RAY_CAST_DISTANCE, layerMask))
		{
			_alreadyAdjustPosition = true;
			SetSplinePointPosition(hitInfo);
		}	
	}

	void Start () {
	
	}

	public void ResetState()
	{
		_state = EState.IDLE;
	}

	public void SetAsBeginCurrent()
	{
		_state = EState.BEGIN_ACTIVE;
	}

	public void SetAsEndCurrent()
	{
		_state = EState.END_ACTIVE;
	}

	void OnDrawGizmos()
	{
		// Awake does not run in edit mode, so the transform is cached here for drawing.
		if (m_cachTransform == null) m_cachTransform = transform;
		switch (m_pointType)
		{
		case EPointType.TRAIL:
			switch (_state)
			{
			case EState.IDLE:
				Gizmos.color = Color.magenta;
				break;
			case EState.BEGIN_ACTIVE:
				Gizmos.color = Color.green;
				break;
			case EState.END_ACTIVE:
				Gizmos.color = Color.yellow;
				break;
			}
			Gizmos.DrawSphere(m_cachTransform.position, 0.1f);
			Vector3 right = m_cachTransform.right;
			// The line spans the full m_width, centred on the point along its right axis.
			Gizmos.DrawLine(
				m_cachTransform.position + right * -m_width * 0.5f,
				m_cachTransform.position + right * m_width * 0.5f);
			break;
		case EPointType.COIN:
		case EPointType.FIXED_COIN:
		case EPointType.COIN_2X_HEIGHT:
		case EPointType.FIXED_COIN_2X_HEIGHT:
			// Plain coins draw yellow and fixed ones red; items below likewise draw blue, other
			// item types green.
			Gizmos.color = ((m_pointType == EPointType.COIN) || (m_pointType == EPointType.COIN_2X_HEIGHT)) ? Color.yellow : Color.red;
			Gizmos.DrawCube(m_cachTransform.position, new Vector3(0.2f, 0.2f, 0.1f));
			break;
		case EPointType.ITEM:
		case EPointType.FIEXED_ITEM:
		case EPointType.ITEM_ENERGY_FOR_TUTORIAL:
			Gizmos.color = m_pointType == EPointType.ITEM ? Color.blue : Color.green ;
			Gizmos.DrawCube(m_cachTransform.position, new Vector3(0.2f, 0.2f, 0.1f));
			break;
		case EPointType.SAFE_TRAIL:
			Gizmos.color = Color.yellow;
			Vector3 rightVector = m_cachTransform.right;
			Gizmos.DrawSphere(m_cachTransform.position, 0.1f);
			Gizmos.DrawLine(
				m_cachTransform.position + rightVector * -m_width * 0.5f,
				m_cachTransform.position + rightVector * m_width * 0.5f);
			break;
		}
	}

	#endregion
}

}
