/*
 * Base for one-shot Facebook requests. StartRequest runs the subclass's InternalStartRequest on
 * the first call and ignores every later one, so each instance sends its request once.
 * pm_facebookManager gives subclasses API access and coroutine hosting.
 */
namespace Fenrivel.Facebook.Request
{
    using UnityEngine;
    using JsonFx.Json;

    public abstract class FBRequestBase
    {
        private bool _alreadyFireRequest;

        protected FacebookManager pm_facebookManager;

        protected FBRequestBase(FacebookManager facebookManager)
        {
            this._alreadyFireRequest = false;
            this.pm_facebookManager = facebookManager;
        }

        public void StartRequest()
        {
            if (_alreadyFireRequest)
            {
                return;
            }

            _alreadyFireRequest = true;
            InternalStartRequest();
        }

        protected abstract void InternalStartRequest();
    }
}
