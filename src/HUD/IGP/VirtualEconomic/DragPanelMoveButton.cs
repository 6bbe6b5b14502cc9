/*
 * Turns an image button into a hold-to-scroll arrow for a draggable panel. While it is pressed and
 * enabled, it scrolls the panel each frame by m_sensitivity divided by the panel's wheel factor,
 * scaled by frame time. It fades out and disables itself when the panel nears the end it scrolls
 * toward, and fades back in when the panel moves away. The sign of m_sensitivity picks the
 * direction, and if the panel cannot move at all the button fades out.
 */
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
[RequireComponent(typeof(UIImageButton))]
public class DragPanelMoveButton : MonoBehaviour 
{
	public UIDraggablePanel m_uiDragablePanel;
	public float m_sensitivity;
	/// <summary>
	/// The fraction of the normalized 0 to 1 scroll range that counts as near the edge.
	/// </summary>
	public float m_relativePanelBorder = 0.2f;
	
	private UIImageButton _uiImageButton;
	private bool _isDown;
	
	void Start () 
	{
		_uiImageButton = GetComponent(typeof(UIImageButton)) as UIImageButton;

        // A zero factor would make the division in Update produce an infinite scroll step, so it
        // is forced to 1.
        if (m_uiDragablePanel.scrollWheelFactor == 0f)
            m_uiDragablePanel.scrollWheelFactor = 1f;
	}
	private void OnPress(bool isDown)
	{
		_isDown = isDown;
	}
	private void Update()
	{
	    bool canMoveX = UIDraggablePanelHelper.CanPanelMoveHorizontal(m_uiDragablePanel);
        bool canMoveY = UIDraggablePanelHelper.CanPanelMoveVertical(m_uiDragablePanel);
        //check panel can move horizontal or vertical
        if (canMoveX || canMoveY)
        {
            // scroll to the right amount.
            if (_isDown && m_sensitivity != 0 && _uiImageButton.isEnabled)
            {
                // For example, sensitivity 2, factor 1 and a 0.02 s frame pass 0.04 to Scroll.
                m_uiDragablePanel.Scroll(m_sensitivity / m_uiDragablePanel.scrollWheelFactor * Time.deltaTime);
            }
            float relativeX = 0f;
            if (canMoveX)
            {
                // The horizontal position is flipped so that both axes feed relativeX in the same
                // sense; a normalized x of 0.9 gives 0.1.
                relativeX = 1f - UIDraggablePanelHelper.GetNormalizePosX(m_uiDragablePanel);
            }
            else if (canMoveY)
            {
                relativeX = UIDraggablePanelHelper.GetNormalizePosY(m_uiDragablePanel);
            }

            if (m_sensitivity > 0) // right to left
            {
                // With a border of 0.2, a relativeX of 0.15 hides and disables the button and
                // drops the held press. The button reappears once relativeX is 0.2 or more.
                if (_uiImageButton.isEnabled && relativeX < m_relativePanelBorder) //enabled and near edge
                {
                    TweenAlpha.Begin(gameObject, 0.25f, 0f);
                    _uiImageButton.isEnabled = false;
					_isDown = false;
                    return;
                }
                else if (!_uiImageButton.isEnabled && relativeX >= m_relativePanelBorder) //disabled and leave the edge
                {
                    TweenAlpha.Begin(gameObject, 0.25f, 1f);
                    _uiImageButton.isEnabled = true;
                }
            }
            else if (m_sensitivity < 0f) // left to right
            {
                // This mirrors the case above. With a border of 0.2, the button hides above 0.8
                // and comes back at 0.8 or below.
                if (_uiImageButton.isEnabled && relativeX > 1 - m_relativePanelBorder) //enabled and near edge
                {
                    TweenAlpha.Begin(gameObject, 0.25f, 0f);
                    _uiImageButton.isEnabled = false;
					_isDown = false;
                    return;
                }
                else if (!_uiImageButton.isEnabled && relativeX <= 1 - m_relativePanelBorder) //disabled and leave the edge
                {
                    TweenAlpha.Begin(gameObject, 0.25f, 1f);
                    _uiImageButton.isEnabled = true;
                }
            }
        }
        else //can't move enable us fade out
        {
            if (_uiImageButton.isEnabled)
            {
                _uiImageButton.isEnabled = false;
                TweenAlpha.Begin(gameObject, 0.25f, 0f);
            }
        }
	}
}
}
