/*
 * Lets the player spin the displayed rider or bike model while holding one of two buttons. Start
 * subscribes to the model HUD's category change and to both buttons' press events. The press
 * handlers keep a single rotation direction, which Update reads each frame to turn whichever
 * transform matches the current category. A category change also moves the rotate buttons sideways
 * to a per-category distance.
 */
using UnityEngine;
using Fenrivel.Customization;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class NewMainMenuRotationHUD : MonoBehaviour 
	{

		[SerializeField]
		private NewMainMenuModelHUD _newMainMenuModelHUD;

		/// <summary>
		/// These are horizontal distances. Only their magnitude is used, and each button keeps the
		/// side it is already on.
		/// </summary>
		[SerializeField]
		private float _humanHUDOffset;
		[SerializeField]
		private float _bikeHUDOffset;

		[SerializeField]
		private ButtonCallBack _rotateClockwise;
		[SerializeField]
		private ButtonCallBack _rotateCounterClockwise;
		[SerializeField]
		private float _rotateSpeed;
		private enum ERotate
		{
			NONE, CLOCKWISE, COUNTERCLOCKWISE
		}
		private ERotate _rotateDirection;

		[SerializeField]
		private Transform _humanTransform;
		[SerializeField]
		private Transform _bikeTransform;
		[SerializeField]
		private Transform[] _rotateHUDTransforms;

		private void Start()
		{
			_newMainMenuModelHUD.me_onModelCategoryChanged += OnModelChanged;
			_rotateClockwise.m_OnPress += OnRotateClockwisePress;
			_rotateCounterClockwise.m_OnPress += OnRotateCounterClockwisePress;
		}

		private void OnModelChanged(EModelCategory modelCategory)
		{
			float offset = 0;
			if(modelCategory == EModelCategory.BIKE)
			{
				offset = Mathf.Abs(_bikeHUDOffset);

			}
			else if(modelCategory == EModelCategory.HUMANOID)
			{
				offset = Mathf.Abs(_humanHUDOffset);
			}

			// When the category is neither BIKE nor HUMANOID, or the configured offset is 0, the
			// buttons stay where they are.
			if(offset != 0)
			{
				for (int i = 0; i < _rotateHUDTransforms.Length; ++i)
				{
					Transform itemTransform = _rotateHUDTransforms[i];
					Vector3 localPosition = itemTransform.localPosition;
					// Only the distance changes, and the side stays the same: x = -120 with offset
					// 200 becomes -200. Unity's Mathf.Sign returns 1 for 0, so a button at x = 0
					// goes to the right.
					localPosition.x = Mathf.Sign(localPosition.x) * offset;
					itemTransform.localPosition = localPosition;
				}
			}
		}

		private void OnRotateCounterClockwisePress(bool isPress)
		{
			// Releasing a button clears the direction only if that button set it. Holding both
			// buttons therefore follows the most recent press, and releasing the other one does
			// not stop the spin.
			if(isPress && _rotateDirection != ERotate.COUNTERCLOCKWISE)
			{
				_rotateDirection = ERotate.COUNTERCLOCKWISE;
			}else if(!isPress && _rotateDirection == ERotate.COUNTERCLOCKWISE)
			{
				_rotateDirection = ERotate.NONE;
			}

		}

		private void OnRotateClockwisePress(bool isPress)
		{
			if(isPress && _rotateDirection != ERotate.CLOCKWISE)
			{
				_rotateDirection = ERotate.CLOCKWISE;
			}
			else if (!isPress && _rotateDirection == ERotate.CLOCKWISE)
			{
				_rotateDirection = ERotate.NONE;
			}
		}

		private void Update()
		{

			if(_rotateDirection != ERotate.NONE)
			{
				// _rotateSpeed is in degrees per second around the model's local Y axis.
				// Counter-clockwise uses the negated amount.
				float rotateAmount = _rotateSpeed * Time.deltaTime;
				if(_rotateDirection == ERotate.COUNTERCLOCKWISE)
				{
					rotateAmount *= -1;
				}
				if(_newMainMenuModelHUD.m_modelCategory == EModelCategory.HUMANOID)
				{
					_humanTransform.Rotate(0, rotateAmount, 0);
				}
				else if(_newMainMenuModelHUD.m_modelCategory == EModelCategory.BIKE)
				{
					_bikeTransform.Rotate(0, rotateAmount, 0);
				}
			}
		}

	}
}
