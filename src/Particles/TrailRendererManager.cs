/*
 * Attaches a trail renderer under this object when the player is at or below -0.01 height and at
 * speed 2 or more, then detaches it when either condition fails, so each stretch of trail stays in
 * the world. Detached trails are kept in a list: FixedUpdate destroys the oldest whenever more
 * than two remain, and game reset or checkpoint retry destroys them all. The horizontal texture
 * scale of the most recently created trail's material follows the player's speed.
 */
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.Events;

namespace Fenrivel.Particles
{
public class TrailRendererManager : EventMonoBehavior {

	const int MAX_SCALE_AT_DEFAULT_SPEED = 120;
	
	public GameObject m_trailRendererPrefab;
	private Player _player;
	Material _trailMaterial;
	GameObject _trailRendererInstance;
	/// <summary>
	/// Trails detached from this object, oldest first, waiting to be destroyed.
	/// </summary>
	List<GameObject> _dumpedTrailRendererInstanceList;
	/// <summary>
	/// Edge flag, so a new trail is created only when emission starts, not on every step.
	/// </summary>
	bool _emitTrail;
	int _count;
	
	// Use this for initialization
	void Start () {
		InitializeEventClient();
		GameObject go = GameObject.Find("Player");
		_player = go.GetComponent(typeof(Player)) as Player;
		
		_dumpedTrailRendererInstanceList = new List<GameObject>();
		_emitTrail = false;
		
		RegisterCallBackForEvent(new OnEventWithNoArgument(OnRestartTrail), EMTBEventType.GAME_RESET);
		RegisterCallBackForEvent(new OnEventWithNoArgument(OnRestartTrail), EMTBEventType.RETRY_AT_CHECK_POINT);
		return;		
	}
	
	void OnRestartTrail() {
		DropCurrentTrailRenderer();
		foreach (GameObject tris in _dumpedTrailRendererInstanceList) {
			Destroy(tris);
		}
		_dumpedTrailRendererInstanceList.Clear();		
	}	
		
	public void DropCurrentTrailRenderer() {
		if (_trailRendererInstance != null) {
			// Unparenting leaves the trail where it was drawn instead of following the player.
			_trailRendererInstance.transform.parent = null;
			_dumpedTrailRendererInstanceList.Add(_trailRendererInstance);
			_trailRendererInstance = null;
		}
	}
	
	public void CreateNewInstance() {
		// Keeps any current trail in the detached list rather than losing track of it.
		DropCurrentTrailRenderer();
		_count++;
		_trailRendererInstance = Instantiate(m_trailRendererPrefab) as GameObject;
		_trailRendererInstance.transform.parent = transform;
		_trailRendererInstance.transform.localPosition = new Vector3(0, 0, 0);
		_trailRendererInstance.name = "TrailRendererInstance";
		TrailRenderer trailRenderer = _trailRendererInstance.GetComponent(typeof(TrailRenderer)) as TrailRenderer;
		_trailMaterial = trailRenderer.material;
	}
	
	void FixedUpdate () {
		
		// Only one is removed per step, so the list shrinks back to two gradually.
		if (_dumpedTrailRendererInstanceList.Count > 2) {
			GameObject temp = _dumpedTrailRendererInstanceList[0];
			_dumpedTrailRendererInstanceList.RemoveAt(0);
			Destroy(temp);
		}
		if (_player.m_HeightFromGround <= -0.01f && _player.m_Speed >= 2) {
			if (! _emitTrail) {
				_emitTrail = true;
				CreateNewInstance();
			}
		}
		else {
			if (_emitTrail) {
				_emitTrail = false;
				DropCurrentTrailRenderer();
			}
		}
		if (_trailMaterial != null) {
			Vector2 scale = _trailMaterial.mainTextureScale;
			// At a speed equal to m_minimumSpeed the scale is 120; at twice that speed it is 240.
			scale.x = _player.m_Speed * MAX_SCALE_AT_DEFAULT_SPEED / _player.m_minimumSpeed;
			_trailMaterial.mainTextureScale = scale;
		}
	}
}

}
