/*
 * Downloads an image over HTTP into the Image on the same object. The address is built from
 * RemoteUriFormatter, and sprites are shared across all instances through a static cache keyed by
 * that address. LoadImage runs the download as a MEC coroutine and first stops this component's
 * earlier one, so an older, slower request cannot overwrite the newer picture. OnDestroy also
 * stops the coroutine. A failed request only logs an error and leaves the current sprite in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using MEC;

namespace FennoDor.Core.GameUI.CommonControl
{

    [RequireComponent(typeof(Image))]
    public class RemoteImage : MonoBehaviour
    {
        /// <summary>
        /// Static, so it outlives instances and scenes until ClearCache runs, which also happens on
        /// application quit. A cached address is reused instead of downloaded again.
        /// </summary>
        private static Dictionary<string, Sprite> _cache = new Dictionary<string, Sprite>();

        /// <summary>
        /// {0} is replaced by the image name. An empty formatter makes the name itself the full
        /// address.
        /// </summary>
        public string RemoteUriFormatter = "http://graph.facebook.com/{0}/picture?type=normal";

        CoroutineHandle load;

        private void OnDestroy()
        {
            if (load.IsRunning)
                Timing.KillCoroutines(load);
        }

        private void OnApplicationQuit()
        {
            ClearCache();
        }

        public static void ClearCache()
        {
            _cache.Clear();
        }

        public IEnumerator<float> StartLoadImage(string imgName)
        {
            string uri;
            if (string.IsNullOrEmpty(RemoteUriFormatter)) uri = imgName;
            else uri = string.Format(RemoteUriFormatter, imgName);
            if(_cache== null) _cache = new Dictionary<string, Sprite>();
            if (_cache.ContainsKey(uri))
            {
                Debug.Log("already cache img:" + uri);
                GetComponent<Image>().sprite = _cache[uri];
            }
            else
            {
                Debug.Log("start to load remote image from:" + uri);
                using (UnityWebRequest req = UnityWebRequestTexture.GetTexture(uri))
                {
                    // Waits for the request inside the coroutine. The using block disposes of the
                    // request only after its result has been read.
                    yield return Timing.WaitUntilDone(req.SendWebRequest());

                    if (req.isNetworkError || req.isHttpError)
                    {
                        Debug.LogError(req.error);
                    }
                    else
                    {
                        Texture2D img = DownloadHandlerTexture.GetContent(req);
                        if (img != null)
                        {
                            // Uses the whole texture, with a centred pivot and 100 pixels per
                            // unit.
                            var sprite = Sprite.Create(img, new Rect(0, 0, img.width, img.height), new Vector2(0.5f, 0.5f), 100);
                            GetComponent<Image>().sprite = sprite;
                            // Another load of the same image may have cached it meanwhile.
                            _cache[uri] = sprite;
                        }
                        else
                        {
                            Debug.LogError("get texture failed");
                        }
                    }

                    Debug.Log("load remote image complete:");
                }
            }
        }

        public void LoadImage(string img)
        {
            if (load.IsRunning)
                Timing.KillCoroutines(load);
            load = Timing.RunCoroutine(StartLoadImage(img));
        }

    }

}
