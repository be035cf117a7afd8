/*
 * Abstract base for network clients: subclasses supply the login ports and host, may set the data
 * host, and publish themselves through the static instance. userId and accessToken are state
 * shared with subclasses. SendRequest is a coroutine that waits for a WWW request to finish and
 * then hands its error and text to a callback.
 */
using System.Collections;
using UnityEngine;

namespace Connection
{
    public abstract class BasicClient : MonoBehaviour
    {
        protected abstract int PORT_LOGIN { get; }
        protected abstract int PORT_DATA { get; }
        protected abstract string HOST_LOGIN { get; }
        protected string HOST_DATA { get; set; }

        private static BasicClient _instance;
        public static BasicClient instance
        {
            get
            {
                return _instance;
            }
            protected set
            {
                _instance = value;
            }
        }

        protected uint userId = 0;

        protected string accessToken = string.Empty;
        
        protected delegate void ResponseDelegate(string error, string responseText);

        protected IEnumerator SendRequest(WWW www, ResponseDelegate callback)
        {
            ResponseDelegate def = (string error, string responseText) => 
            {
                return;
            };

            // Combining with the empty delegate makes callback non-null even when the caller
            // passed null, so the invocation below cannot throw for that reason.
            callback += def;

            yield return www;

            callback(www.error, www.text);

            callback -= def;
        }
    }
}
