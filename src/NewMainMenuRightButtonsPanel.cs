/*
 * Switches the right-hand menu buttons between a bike set and a rider set. Bike mode shows the
 * bike shop and garage and hides the outfitter and closet. Human mode does the opposite.
 * Unassigned buttons are skipped.
 */
using UnityEngine;

public class NewMainMenuRightButtonsPanel : MonoBehaviour
{
	[SerializeField]
	private UIImageButton _bikeShopButton;
	[SerializeField]
	private UIImageButton _garageButton;
	[SerializeField]
	private UIImageButton _outfitterButton;
	[SerializeField]
	private UIImageButton _closetButton;

	public void SetButtonsForBike()
	{
		if(_bikeShopButton != null)
		{
			_bikeShopButton.gameObject.SetActive(true);
		}
		if(_garageButton != null)
		{
			_garageButton.gameObject.SetActive(true);
		}
		if(_outfitterButton != null)
		{
			_outfitterButton.gameObject.SetActive(false);
		}
		if(_closetButton != null)
		{
			_closetButton.gameObject.SetActive(false);
		}
	}

	public void SetButtonsForHuman()
	{
		if(_bikeShopButton != null)
		{
			_bikeShopButton.gameObject.SetActive(false);
		}
		if(_garageButton != null)
		{
			_garageButton.gameObject.SetActive(false);
		}
		if(_outfitterButton != null)
		{
			_outfitterButton.gameObject.SetActive(true);
		}
		if(_closetButton != null)
		{
			_closetButton.gameObject.SetActive(true);
		}
	}
}
