/*
 * Holds an endpoint, an optional body, headers and query parameters for one WWW request. It runs
 * the request as a coroutine and passes the finished WWW to a callback. Query parameters are
 * escaped and appended only when the coroutine starts, so setters called before
 * StartRequestCoroutine take effect. AWSElasticRequest reuses the URL and header helpers and
 * replaces the coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Fenrivel.AWS
{
	public class AWSRequest 
	{	
		protected readonly Action<WWW> _callback;
		protected readonly Dictionary<string, string> _headers;
		protected byte[] _postData;
		protected readonly string _endPointURL;
		protected readonly Dictionary<string, string> _queryString;
		
		public AWSRequest(string endPointURL, byte[] postData, Dictionary<string , string> headers, Dictionary<string,string> queryString, Action<WWW> callback, bool bypassWWWCache)
		{
            _endPointURL = endPointURL;
            _headers = headers;
            _postData = postData;
			_callback = callback;
			_queryString = queryString;
			
			// When the caller supplies a dictionary, that same dictionary receives the extra
			// parameter. A new one is created only for null.
			if(bypassWWWCache)
			{
				if(_queryString == null)
				{
					 _queryString = new Dictionary<string,string>();
				}
				
				// The timestamp makes each URL differ so cached responses are not reused. Its
				// resolution is one second, so two requests in the same second share a URL.
				_queryString["aBcDxyZ"] = DateTime.UtcNow.ToString("yyyyMMddTHms");
			}
		}
		
		public AWSRequest(string endPointURL, byte[] postData, Dictionary<string , string> headers, Dictionary<string,string> queryString, Action<WWW> callback) : this(endPointURL, postData, headers, queryString, callback, false)
		{
			
		}
		
		public AWSRequest(string endPointURL, Action<WWW> callback) : this(endPointURL, null, new Dictionary<string,string>(), new Dictionary<string,string>(), callback)
		{
			
		}
		
		
		/// <summary>
		/// These accessors need non-null dictionaries. With a null queryString or headers and no
		/// cache bypass, they throw.
		/// </summary>
		public void SetQueryString(string key, string value)
		{
			_queryString[key] = value;
		}
		
		public string GetQueryString(string key)
		{
			string str = null;
			_queryString.TryGetValue(key, out str);
			return str;
		}
		
		public void RemoveQueryString(string key)
		{
			_queryString.Remove(key);
		}
		
		public void SetHeader(string key, string value)
		{
			_headers[key] = value;
		}
		
		public string GetHeader(string key)
		{
			string str = null;
			
			if(_headers.ContainsKey(key))
			{
				str = _headers[key];
			}
			
			return str;
		}
		
		public void RemoveHeader(string key)
		{
			_headers.Remove(key);
		}
		
		public void SetPostData(byte[] data)
		{
			_postData = data;	
		}
		
		public byte[] GetPostData()
		{
			return _postData;
		}
		
		protected string GetFullURL()
		{
			if(_queryString != null && _queryString.Count > 0)
			{
				StringBuilder  urlBuilder = new StringBuilder(_endPointURL);
				urlBuilder.Append('?');

				foreach(KeyValuePair<string,string> pair in _queryString)
				{
					// '&' is added before every pair except the first, which is detected by the
					// builder still ending in '?'. For example, {a=1, b=2} gives endpoint?a=1&b=2,
					// in dictionary enumeration order.
					if(urlBuilder[urlBuilder.Length-1] != '?')
					{
						urlBuilder.Append('&');
					}
					
					urlBuilder.Append(WWW.EscapeURL(pair.Key));
					urlBuilder.Append('=');
					urlBuilder.Append(WWW.EscapeURL(pair.Value));
				}
				
				return urlBuilder.ToString();
			}

			return _endPointURL;
		}
		
		protected Dictionary<string,string> GetHeader()
		{
            // An empty header dictionary becomes null before it reaches WWW, and a null one passes
            // through as null.
            if (_headers != null && _headers.Count == 0)
            {
                return null;
            }
			return _headers;	
		}
		
		public virtual IEnumerator StartRequestCoroutine()
		{
			WWW www = null;
			
            string fullUrl =  GetFullURL();
            Dictionary<string,string> header = GetHeader();

            www = new WWW(fullUrl, _postData, header);
			yield return www;
			
			if (_callback != null)
			{
				_callback (www);
			}
		}
	}
}
