/*
 * Unity component whose only work is fetching the Facebook manager from the application factory in
 * Start; its other message handlers have empty bodies.
 */
using UnityEngine;
using Fenrivel.Facebook;

namespace Fenrivel.Notification
{		
	public class PushNotification : MonoBehaviour
	{
		FacebookManager _facebookManager;
		
		string _tokenID;
		bool _tokenSend;
		void Awake ()
		{
		}
		
		void Start ()
		{
			_facebookManager = Factory.ApplicationFactory.GetFacebookManager();
		}
	
		void OnRegFailed ()
		{
			
		}
	
		
		void OnMessageLoaded ()
		{
		}

		void OnRegstred ()
		{
			
		}


		void OnDestroy ()
		{
			
		}
	
		void Update ()
		{
			
		}
	}
}
