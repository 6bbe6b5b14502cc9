using UnityEngine;
using System.Collections.Generic;
using System;

namespace Fenrivel.AWS
{
    public class AWSElasticReponse : IDisposable
    {
        private WWW _www;
		private string _error;
		private string _errorCode;
		private string _errMsg;
		private bool _cloudntConnectToHost;
		
		public AWSElasticReponse(WWW www)
		{
			_www = www;
			if(www.responseHeaders.ContainsKey("ERR-CODE"))
			{
				_errorCode = www.responseHeaders["ERR-CODE"];
			}
			else
			{
				_errorCode = null;
			}
			
			if(www.responseHeaders.ContainsKey("ERR-MSG"))
			{
				_errMsg = www.responseHeaders["ERR-MSG"];
			}
			else
			{
				_errMsg = null;
			}
			
			// Example: a transport error plus an ERR-CODE header gives m_error equal to the
			// transport text. m_errCode still holds the header value.
			if(string.IsNullOrEmpty(www.error) == false )
			{
				_error = www.error;
				// This is an exact string match against WWWErrorStr. Any other wording leaves the
				// flag false, so AWSElasticRequest skips its connection-retry branch for that
				// failure.
				_cloudntConnectToHost = (_error == WWWErrorStr.m_couldNotConnect);
			}
			else if(_errorCode != null)
			{
				_error = _errorCode;
			}
			else
			{
				_error = null;	
			}
		}
		
        public string m_error
        {
        	get{
				return _error;
			}
        }
		
        public string m_errCode
        {
        	get{
				return _errorCode;
			}
        }
		
        public string m_errMsg
        {
        	get{
				return _errMsg;
			}
        }

        public AssetBundle m_AssetBundle
        {
        	get{
				return _www.assetBundle; 
			}
        }

        public AudioClip m_audioClip
        {
        	get{
				return _www.audioClip; 
			}
        }

        public byte[] m_bytes
        {
        	get{
				return _www.bytes; 
			}
        }

        public int m_bytesDoownloaded
        {
        	get{
				return _www.bytesDownloaded; 
			}
        }

        public bool m_isDone
        {
        	get{
				return _www.isDone; 
			}
        }

        public float m_progress
        {
        	get{
				return _www.progress; 
			}
        }

        public string m_text
        {
        	get{
				return _www.text; 
			}
        }
		
        public Texture2D m_texture
        {
        	get{
				return _www.texture; 
			}
        }
		
        public Texture2D m_textureNonReadable
        {
        	get{
				return _www.textureNonReadable; 
			}
        }
		
        public float m_uploadProgress
        {
        	get{
				return _www.uploadProgress; 
			}
        }
		
        public string m_url
        {
        	get{
				return _www.url; 
			}
        }
		
		public bool m_cloudntConnectToHost
		{
			get{
				return _cloudntConnectToHost;  
			}
		}
		
		
		public Dictionary<string,string> m_responseHeaders
		{
			get{
				return _www.responseHeaders;
			}
		}
		
        ~AWSElasticReponse()
		{
			Dispose();
		}
		
        public void Dispose()
        {
            _www.Dispose();
        }
    }
}
