/*
 * Panel that holds widgets for a booster's name, price, description, status, icon and button;
 * SetBroosterInfo fills in only the price label.
 */
namespace Fenrivel.HUD
{
    using UnityEngine;
    using Fenrivel.Brooster;
    using Fenrivel.IGP.VirtualEconomic;
    using Fenrivel.GameLocalization;

    public class BroosterInfoPanel : MonoBehaviour
    {
        [SerializeField]
        private UILabel _itemName;

        [SerializeField]
        private UILabel _priceLabel;

        [SerializeField]
        private UILabel _descLabel;

        [SerializeField]
        private UILabel _statusLabel;

        [SerializeField]
        private UISprite _itemSprite;        

        [SerializeField]
        private ButtonCallBack _buttonCallBack;

        private void Start()
        {
        }
        
        public void SetBroosterInfo(BroosterInfo info)
        {
            // The price comes from the virtual economy's nuts table by price tier; the "#" format
            // turns a price of zero into an empty string.
            uint price = VirtualEconomicManager.GetNutsPrice(info.m_priceTier);
            _priceLabel.text = price.ToString("#");
        }
    }
}
