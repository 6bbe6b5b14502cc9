/*
 * A button that shows a trick by its enum name, picks its sprite by rank and reports the trick
 * through m_onSelectCardCallback when clicked; the callback must be assigned before any click.
 */
using System;
using UnityEngine;
using Fenrivel.Trick;

namespace Fenrivel.HUD
{
	public class TrickCardButton : MonoBehaviour 
	{
	    [SerializeField]
	    private ButtonCallBack _buttonCallback;
	    [SerializeField]
	    private UILabel _trickLabel;
	    [SerializeField]
	    private UISprite _buttonSprite;

	    public System.Action<ETrick> m_onSelectCardCallback;
	    private ETrick _trick;
	    private readonly string _basicSpriteName = "button_boost_normal";
	    private readonly string _advanceSpriteName = "button_boost_select";

	    private void Start()
	    {
	        _buttonCallback.m_OnClick += OnButtonClick;
	    }

	    public void SetTrick(ETrick trick, ETrickRank rank)
	    {
	        _trick = trick;
	        _trickLabel.text = trick.ToString();
	        // Every rank other than BASIC gets the advance sprite.
	        _buttonSprite.spriteName = rank == Trick.ETrickRank.BASIC ? _basicSpriteName : _advanceSpriteName;
	    }

	    private void OnButtonClick()
	    {
	        // Reports the trick stored by the last SetTrick call, or the default enum value if
	        // SetTrick has never run.
	        m_onSelectCardCallback(_trick);
	    }
	}
}
