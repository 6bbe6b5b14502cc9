/*
 * Switches a leaderboard panel between a text message and a grid of score rows depending on login
 * and loading state. SetFacebook stores the manager and leaderboard, shows either the login
 * message or the grid, and subscribes to the leaderboard's finish-loading event, which OnDestroy
 * removes. OnEnable shows a login or loading message. When loading finishes while logged in and
 * active, an error is shown as its message; otherwise each row is filled from GetFBScores or
 * hidden when no score exists for it.
 */
using UnityEngine;
using Fenrivel.Facebook;
using Fenrivel.Events;

namespace Fenrivel.HUD.WhilePlayHUD
{
public class FacebookLeaderboardHUD : EventMonoBehavior 
{
	public UILabel m_message;
	public GameObject m_scoreGrid;
	public FacebookLeaderboardRowHUD[] m_leaderboardRowHUDs;
	
	FacebookLeaderboard _facebookLeaderboard;
	Fenrivel.Facebook.FacebookManager _facebookManager;
	
	public void Initialize()
	{
		ShowLeaderboard();
		
		InitializeEventClient();
		RegisterCallBackForEvent(OnAfterPublishScore,EMTBEventType.AFTER_PUBLISH_SCORE);
	}
	
	void ShowLeaderboard()
	{
		m_message.gameObject.SetActive(false);
		m_scoreGrid.SetActive(true);
	}
	
	void ShowMessage(string message)
	{
		m_message.gameObject.SetActive(true);
		m_scoreGrid.SetActive(false);
		
		m_message.text = message;
	}
	
	
	private void OnAfterPublishScore()
	{
	}
	
	void OnEnable()
	{
		// Reads _facebookManager and _facebookLeaderboard, so SetFacebook must run before the
		// object is enabled.
		if(!_facebookManager.m_isLogin)
		{
			ShowMessage("You need to login to see the facebook leaderboard.");
		}
		else if(!_facebookLeaderboard.m_isScoresReady)
		{
            ShowMessage("Load Leaderboard");
		}
	}

    public void SetFacebook(FacebookManager facebookManager, FacebookLeaderboard facebookLeaderboard)
    {
        this._facebookManager = facebookManager;
        this._facebookLeaderboard = facebookLeaderboard;
        this._facebookLeaderboard.me_onFBLeaderboardFinishLoadScores += OnFinishLoadFacebookLeaderboard;
		
		if(!_facebookManager.m_isLogin)
		{
			ShowMessage("You need to login\nto see the facebook leaderboard.");
		}
		else
		{
			ShowLeaderboard();
		}
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        this._facebookLeaderboard.me_onFBLeaderboardFinishLoadScores -= OnFinishLoadFacebookLeaderboard;
    }

	FBScoreObj[] GetFBScores(int count, FacebookLeaderboard facebookLeaderboard)
	{
        return null;
	}

    void OnFinishLoadFacebookLeaderboard(FBRequestError? error, FacebookLeaderboard facebookLeaderboard)
    {
		// Results arriving after logout or while the panel is inactive are ignored.
		if(!_facebookManager.m_isLogin || !gameObject.activeInHierarchy)
		{
			return;
		}

        if(error.HasValue)
        {
            Debug.LogWarning(error.ToString());
            ShowMessage(error.Value.m_message);
        }
        else
        {
			Debug.Log("Show leaderboard.");
			ShowLeaderboard();
			
			FBScoreObj[] scores = GetFBScores(m_leaderboardRowHUDs.Length, facebookLeaderboard);
			// Rows past the end of the returned scores, or every row when scores is null, are
			// hidden.
			for(int i=0; i<m_leaderboardRowHUDs.Length; i++)
			{
				if(scores != null && i < scores.Length)
				{
					FBScoreObj score = scores[i];
					m_leaderboardRowHUDs[i].gameObject.SetActive(true);
					m_leaderboardRowHUDs[i].SetHUDInfo(score.m_profilePicture, score.m_score, score.m_rank, score.m_userName);
				}
				else
				{
					m_leaderboardRowHUDs[i].gameObject.SetActive(false);
				}
			}
		}
    }
}
}
