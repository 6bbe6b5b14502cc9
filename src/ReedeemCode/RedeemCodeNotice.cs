/*
 * Redeems gift codes against the backend and then shows one popup per reward, driven by an Update
 * method that its owner must call each frame. On the first Update, if a Facebook user is logged
 * in, it requests a redeem using the user id as the code; otherwise it finishes. RequestRedeemCode
 * posts the code and user id. OnFinishCheckRedeemCode credits the rewards to the local profile,
 * saves it, asks the backend to disable the code and queues the popups. Update then shows the
 * queued popups one at a time while no loading screen or other popup is visible.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.Facebook;
using Fenrivel.AWS;
using Fenrivel.HUD;
using System;
using Fenrivel.HUD.Loading;
using Fenrivel.GameLocalization;
using Fenrivel.HUD.RedeemCode;

namespace Fenrivel.ReedeemCode
{
    /// <summary>
    /// Check redeem code and show popup notice
    /// </summary>
    public class RedeemCodeNotice
    {
        /// <summary>
        /// Progression: INITIAL, then WAITING for the server reply, then SHOW_POPUP when rewards
        /// are queued, else DONE; WAITING and DONE do nothing in Update.
        /// </summary>
        enum ERedeemCodeState
        {
            ERCS_INITIAL,
            ERCS_WAITING,
            ERCS_SHOW_POPUP,
            ERCS_DONE,
        }
        
        struct RedeemItemInfo
        {
            public string m_itemName;
            public int m_count;

            public RedeemItemInfo(string itemName, int count)
            {
                m_count = count;
                m_itemName = itemName;
            }
        }

        PopupManager _popupManager;
        LoadingSceneHUD _loadingSceneHUD;

        List<RedeemItemInfo> _pendingRedeemItems = new List<RedeemItemInfo>();

        /// <summary>
        /// Seconds left before the next queued popup may appear; it counts down only while the
        /// screen is free of popups and loading.
        /// </summary>
        float _delayPopUp;
        public Action<string> m_OnRedeemCodeResponse;

        ERedeemCodeState _redeemCodeState;

        public RedeemCodeNotice(PopupManager popupManager, LoadingSceneHUD loadingSceneHUD)
        {
            _popupManager = popupManager;
            _loadingSceneHUD = loadingSceneHUD;
            _redeemCodeState = ERedeemCodeState.ERCS_INITIAL;
        }

        void DisableCode(string codeID, string userID)
        {
            AWSElasticBeanStalk elasticBeanStalk = ApplicationFactory.GetAWSElasticBeanStalk();
            FacebookManager facebookManager = ApplicationFactory.GetFacebookManager();

            Dictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("code_id", codeID);
            // Without a logged-in user the request carries user id "0".
            if (facebookManager.m_UserID != null && facebookManager.m_UserID != string.Empty)
            {
                parameter.Add("user_id", facebookManager.m_UserID);
            }
            else
            {
                parameter.Add("user_id", "0");
            }

            // Sent without a callback, so the reply is not read.
            elasticBeanStalk.API("/disableRedeemCode", parameter, null);
        }

        void OnFinishCheckRedeemCode(AWSElasticReponse res)
        {
            if (string.IsNullOrEmpty( res.m_error))
            {
                // Parsed as a JSON object; rewards are credited only when Result is "Success".
                Dictionary<string, object> result = JsonFx.Json.JsonReader.Deserialize( res.m_text) as Dictionary<string, object>;

                if (result.ContainsKey( "Result"))
                {
                    string resText = result["Result"] as string;
                    if (resText == "Success")
                    {
                        PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
                        if (result.ContainsKey( "Diamond"))
                        {
                            // Unboxing cast, so the value must deserialize as an int.
                            int diamondCount = (int)result["Diamond"];
                         
                            if (diamondCount > 0)
                            {
                                // Diamonds go in the second AddCoins argument and coins in the
                                // first.
                                profile.AddCoins(0, (uint)diamondCount);
                                                   
                                _pendingRedeemItems.Add(new RedeemItemInfo("Diamond", diamondCount));
                            }
                        }

                        if (result.ContainsKey("Coin"))
                        {
                            int coinCount = (int)result["Coin"];

                            if (coinCount > 0)
                            {
                                profile.AddCoins((uint)coinCount, 0);

                                _pendingRedeemItems.Add(new RedeemItemInfo("Coin", coinCount));
                            }                            
                        }

                        // Saved after crediting, so the credited rewards are stored before the
                        // disable request is sent.
                        profile.SaveProfile();

                        if (result.ContainsKey("CodeID"))
                        {
                            FacebookManager facebookManager = ApplicationFactory.GetFacebookManager();
                            if (facebookManager.m_UserID != null && facebookManager.m_UserID != string.Empty)
                            {
                                DisableCode(result["CodeID"] as string, facebookManager.m_UserID);
                            }
                            else
                            {
                                DisableCode(result["CodeID"] as string, "0");
                            }
                        }
                    }

                    // Raised with the server's result text for any response carrying a Result,
                    // success or not; not raised on a transport error or on a reply without
                    // Result.
                    if (m_OnRedeemCodeResponse != null)
                    {
                        m_OnRedeemCodeResponse(resText);
                    }
                }
            }

            // Also reached on errors, so the state never stays WAITING after a reply; items queued
            // by an earlier reply are still shown.
            if(_pendingRedeemItems.Count > 0)
            {
                _delayPopUp = 0.5f;
                _redeemCodeState = ERedeemCodeState.ERCS_SHOW_POPUP;
            }
            else
            {
                _redeemCodeState = ERedeemCodeState.ERCS_DONE;
            }
        }

        public void RequestRedeemCode(string codeID, bool autoCheckRedeem = false) 
        {
            if (codeID == null || codeID == string.Empty)
            {
                // Empty or null codes are sent as "INVALID" rather than omitted.
                codeID = "INVALID";
            }
            AWSElasticBeanStalk elasticBeanStalk = ApplicationFactory.GetAWSElasticBeanStalk();
            FacebookManager facebookManager = ApplicationFactory.GetFacebookManager();

            Dictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("code_id", codeID);
            if (facebookManager.m_UserID != null && facebookManager.m_UserID != string.Empty)
            {
                parameter.Add("user_id", facebookManager.m_UserID);
            }
            else
            {
                parameter.Add("user_id", "0");
            }

            elasticBeanStalk.API("/redeemCode", parameter, OnFinishCheckRedeemCode);

            // Keeps SHOW_POPUP, so popups already queued go on showing while the new request is
            // pending.
            if (_redeemCodeState != ERedeemCodeState.ERCS_SHOW_POPUP)
            {
                _redeemCodeState = ERedeemCodeState.ERCS_WAITING;
            }
        }

        public void Update()
        {
            switch (_redeemCodeState)
            {
                case ERedeemCodeState.ERCS_INITIAL:
                    FacebookManager facebookManager = ApplicationFactory.GetFacebookManager();
                    if(facebookManager.m_UserID != null && facebookManager.m_UserID != string.Empty)
                    {
                        RequestRedeemCode(facebookManager.m_UserID, true);
                    }
                    else
                    {
                        _redeemCodeState = ERedeemCodeState.ERCS_DONE;
                    }
                    break;
                case ERedeemCodeState.ERCS_SHOW_POPUP: 
             
                    if (_pendingRedeemItems.Count > 0)
                    {
                        // A null HUD counts as not loading.
                        if (_loadingSceneHUD == null || !_loadingSceneHUD.m_isLoading)
                        {
                            if (!_popupManager.IsShowAnyPopup())
                            {
                                _delayPopUp -= Time.deltaTime;
                                if (_delayPopUp <= 0.0f)
                                {
                                    // The queue is first-in first-out: diamonds, when present,
                                    // show before coins from the same reply, each after a further
                                    // 0.5 s with no popup open.
                                    RedeemItemInfo reedeemInfo = _pendingRedeemItems[0];

                                    if (reedeemInfo.m_itemName == "Diamond")
                                    {
                                        string localPackText = GameLocalizationManager.GetTranslateText("DiamondPack");
                                        // The count is substituted into the translated text's
                                        // format placeholder.
                                        localPackText = string.Format(localPackText, reedeemInfo.m_count);
                                        _popupManager.ShowPopup( typeof(RedeemItemPopUp),  localPackText, "diamond_pack2");
                                    }
                                    else if (reedeemInfo.m_itemName == "Coin")
                                    {
                                        string localPackText = GameLocalizationManager.GetTranslateText("CoinPack");
                                        localPackText = string.Format(localPackText, reedeemInfo.m_count);
                                        _popupManager.ShowPopup( typeof(RedeemItemPopUp), localPackText, "coin_pack1");
                                    }

                                    // Removed even if its name matches neither case, so an unknown
                                    // item cannot stall the queue.
                                    _pendingRedeemItems.RemoveAt(0);
                                    _delayPopUp = 0.5f;
                                }
                            }
                        }
                    }
                    else
                    {
                        _redeemCodeState = ERedeemCodeState.ERCS_DONE;
                    }
                    break;
                case ERedeemCodeState.ERCS_WAITING:
                    break;
                case ERedeemCodeState.ERCS_DONE:
                    break;
            }
        } 
	}
}
