/*
 * Posts one event as UTF-8 JSON to the configured endpoint inside a coroutine run by the scene
 * adapter. It polls once per frame until the request finishes, then calls exactly one of the two
 * callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Newtonsoft;
using Newtonsoft.Json;
using BrasaBex;


namespace BrasaBex
{
	public static class HTTPAdapter
	{
        private const int TIMEOUT = 5;

        public static void SendEvent(SceneAdapter adapter, GAConfig config, Event anEvent, Action onSuccess, Action onFailure)
		{
            adapter.AttachCoroutine(SendEvent(config, anEvent, onSuccess, onFailure));
		}

        private static IEnumerator SendEvent(GAConfig config, Event anEvent, Action onSuccess, Action onFailure)
		{
            // Giving WWW a body makes this a POST.
            WWW www = new WWW(config.AnalyticsEndpoint, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(anEvent)));

            while (!www.isDone)
            {
                yield return null;
            }

            // Success needs both no transport error and a body exactly equal to "ok". Any other
            // reply counts as failure.
            if (www.error == null && www.text == "ok")
            {
                onSuccess();
            }
            else
            {
				Debug.LogWarning("[GA, HTTP] There was an error sending event, event will be buffered in local storage. Details: " + www.error);
                onFailure();
            }
		}
	}
}
