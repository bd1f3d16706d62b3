/*
 * Downloads a URL with UnityWebRequest, either as a coroutine that yields the response bytes last,
 * or synchronously by stepping that coroutine to its end on the calling thread.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace ALVERIX.SolvaZo.Core
{
    public static class NetworkUtilities
    {
        public static byte[] DownloadFile(string url)
        {
            byte[] result = new byte[] { };

            var coroutine = SendGetRequest(url);

            // Calls MoveNext in a tight loop until the request completes, which blocks the caller
            // for the whole download.
            while (coroutine.MoveNext()) { }

            // Only a byte array counts as a result. On a protocol error the coroutine stops
            // without yielding data, so an empty array is returned.
            if (coroutine.Current != null && coroutine.Current.GetType() == typeof(byte[]))
            {
                result = (byte[])coroutine.Current;
            }

            return result;
        }

        public static IEnumerator SendGetRequest(string url)
        {
            using (var request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                while (!request.isDone)
                {
                    yield return null;
                }

                if (request.result == UnityWebRequest.Result.ProtocolError)
                {
                    Debug.LogError(request.error);
                    yield break;
                }

                yield return request.downloadHandler.data;
            }
        }
    }
}
