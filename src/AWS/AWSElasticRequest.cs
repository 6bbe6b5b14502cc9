/*
 * Extends AWSRequest with retries and error routing for service calls. StartRequestCoroutine
 * resends the WWW request until it succeeds or hits a failure it will not retry. Connection
 * failures and the throughput-exceeded or internal-server error codes use up the retry budget and
 * wait a backoff delay. The two login error codes are reported through the authorize-error
 * delegate, and the callback then receives the last response whatever its outcome. The retry count
 * and backoff state live on the instance, so running the same object again starts from whatever
 * the first run left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Fenrivel.AWS
{
	public class AWSElasticRequest : AWSRequest
	{
		protected int _retryCount;
        protected ExponentialBackoff _expoBackoff;
		protected D_OnAuthorizeError _onAuthorizeError;
		protected Action<AWSElasticReponse> _onCallback;
		
		public AWSElasticRequest(string endPointURL, Action<AWSElasticReponse> callback, D_OnAuthorizeError onAuthorizeError, IAWSRetryConfig config) : base(endPointURL, null)
		{
			_onAuthorizeError = onAuthorizeError;
			_onCallback = callback;	
			SetConfig(config);
		}
		
		public AWSElasticRequest(string endPointURL, byte[] postData, Dictionary<string , string> headers, Dictionary<string,string> queryString, Action<AWSElasticReponse> callback ,D_OnAuthorizeError onAuthorizeError, bool byPassWWWCache, IAWSRetryConfig config) : base(endPointURL, postData, headers, queryString, null, byPassWWWCache)
		{
			_onAuthorizeError = onAuthorizeError;
			_onCallback = callback;	
			 SetConfig(config);
		}
		
		public AWSElasticRequest(string endPointURL, byte[] postData, Dictionary<string , string> headers, Dictionary<string,string> queryString, Action<AWSElasticReponse> callback, D_OnAuthorizeError onAuthorizeError, IAWSRetryConfig config) : base(endPointURL, postData, headers, queryString, null)
		{
			_onAuthorizeError = onAuthorizeError;
			_onCallback = callback;
			 SetConfig(config);
		}
		
        private void SetConfig(IAWSRetryConfig config)
        {
            // _retryCount counts the remaining retries, so with m_maxRetry 2 a request is sent at
            // most three times.
            _retryCount = config.m_maxRetry;
			_expoBackoff = new ExponentialBackoff (config.m_maxCollisionth, config.m_collisionTimeSlot);
        }


		public override IEnumerator StartRequestCoroutine()
		{
			WWW www = null;
			AWSElasticReponse response = null;
			
			string fullUrl = GetFullURL();
            Dictionary<string,string> header = GetHeader();
			
			while(true)
			{
	            www = new WWW (fullUrl, _postData, header);
	            yield return www;
	            response = new AWSElasticReponse(www);
				
	            if (string.IsNullOrEmpty(response.m_error))
	            {
	                break;
	            }
				else
				{
	                Debug.Log(response.m_error);
					// A connection failure retries only while budget remains. Once the budget is
					// spent and the response has no ERR-CODE, the loop ends with the failure.
					if(response.m_cloudntConnectToHost && _retryCount > 0)
					{
						_retryCount--;
	                    float delay = _expoBackoff.IncreaseCollisionAndGetDelay();
						yield return new WaitForSeconds(delay);
					}
					else if(response.m_errCode != null)
					{
						// AbsolutePath drops the query string, including the cache-busting
						// parameter, so handlers compare against a bare path such as
						// "/validateLogin".
						string command = new Uri(_endPointURL).AbsolutePath;
						Debug.Log("Error:" + response.m_errCode + " command:" + command); 
						
		                // Only these two codes are retried. Any other code, or these two once the
		                // budget is spent, goes on to reporting and then ends the loop.
		                if((response.m_errCode == "ProvisionedThroughputExceededException" || response.m_errCode == "InternalServerError") && _retryCount > 0)
						{
							_retryCount --;
		                    float delay = _expoBackoff.IncreaseCollisionAndGetDelay();
							yield return new WaitForSeconds(delay);
							continue;
						}
						else if(_onAuthorizeError != null)
						{
			                // Codes other than these two are not reported; the loop just ends, and
			                // the callback still sees the error.
			                if(response.m_errCode == "InvalidLoginAccessToken")
							{
								_onAuthorizeError(command, EAuthorizeError.FB_TOKEN_ERROR);
							}
			                else if(response.m_errCode == "NoAccessTokenOrID")
							{
								_onAuthorizeError(command, EAuthorizeError.DONT_HAVE_TOKEN_OR_ID);
							}
						}
						
						break;
					}
					else
					{
						break;
					}
				}
			}
			
            // response always holds the last attempt here, so the callback must inspect m_error
            // itself.
            if (_onCallback != null)
            {
                _onCallback(response);
            }
		}
	}
}
