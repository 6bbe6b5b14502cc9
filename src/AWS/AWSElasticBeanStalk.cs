/*
 * Builds requests against the configured base URL and runs each one as a coroutine on the supplied
 * MonoBehaviour. Every overload ends in the four-argument API. That method joins the base URL and
 * path, serializes an optional JSON body, and hands the current authorize-error subscribers to the
 * request. Requests always bypass the WWW cache and use the retry settings from AWSConfig.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using JsonFx.Json;

namespace Fenrivel.AWS
{
	public class AWSElasticBeanStalk
	{
        private readonly string _url;
        private readonly MonoBehaviour _awsMonoBehaviour;
        private readonly AWSConfig _config;
        /// <summary>
        /// Each request copies the delegate's current value when it is created. Handlers added
        /// later never reach requests that have already started.
        /// </summary>
        private D_OnAuthorizeError _onAuthorizeError;
        public event D_OnAuthorizeError me_onAuthorizeError
        {
            add { _onAuthorizeError += value; }
            remove { _onAuthorizeError -= value; }
        }
		
		public AWSElasticBeanStalk(AWSConfig config, MonoBehaviour awsMonoBehaviour)
        {
			_url = config.m_elasticBeanStalkURL;
            _awsMonoBehaviour = awsMonoBehaviour;
			_config = config;
        }
		
		public void API(string api, Dictionary<string, string> queryString, Action<AWSElasticReponse> callback)
		{
            API(api, queryString, null, callback);
		}

        public void API(string api, Dictionary<string,string> queryString, object jsonObj, Action<AWSElasticReponse> callback)
        {
            // Without a host to run the coroutine, the call returns silently and the callback is
            // never invoked.
            if (_awsMonoBehaviour == null)
            {
                return;
            }
			
			StringBuilder endPointUrl = new StringBuilder(_url);
            // A slash is inserted only when the path lacks one, so "login" and "/login" both end
            // up as base + "/login". An empty api string throws here.
            if (api[0] != '/')
            {
                endPointUrl.Append('/');
            }

            endPointUrl.Append(api);
            byte[] postData = null;
            Dictionary<string, string> headers = null;

            // A body makes WWW send a POST with a JSON content type. Without one, postData stays
            // null and WWW sends a GET.
            if (jsonObj != null)
            {
                headers = new Dictionary<string, string>();
                headers.Add("Content-Type", "application/json");
                postData = Encoding.UTF8.GetBytes(JsonWriter.Serialize(jsonObj));
            }

            AWSElasticRequest request = new AWSElasticRequest (endPointUrl.ToString(), postData, headers, queryString, callback, _onAuthorizeError, true, _config);
			
            request = new AWSElasticRequest(endPointUrl.ToString(), postData, headers, queryString, callback, _onAuthorizeError, true, _config);
            _awsMonoBehaviour.StartCoroutine(request.StartRequestCoroutine());
        }

        public void API(string api,  Action<AWSElasticReponse> callback)
        {
            API(api, null, callback);
        }
	}
}
