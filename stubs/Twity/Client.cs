// Stand-in for Twity.Client (the Twity web-API client). The sign-in service is not rebuilt: the
// token calls answer from the consumer key and the PIN given, and Post appends each request to
// <persistentDataPath>/twity-outbox.txt and answers JSON built from it. As a web request, each
// call answers on a later frame than the one that sends it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Twity
{
    public delegate void RequestTokenCallback(bool success);
    public delegate void AccessTokenCallback(bool success);
    public delegate void TwitterCallback(bool success, string response);

    public static class Client
    {
        /// <summary>Gets a request token for the app; it fails without a consumer key.</summary>
        public static IEnumerator GenerateRequestToken(RequestTokenCallback callback)
        {
            yield return null;
            bool success = !string.IsNullOrEmpty(Oauth.consumerKey);
            Oauth.requestToken = success ? "request-" + Oauth.consumerKey : null;
            callback(success);
            yield break;
        }

        /// <summary>Trades the request token and the PIN for the user's token; it fails without either.</summary>
        public static IEnumerator GenerateAccessToken(string pin, AccessTokenCallback callback)
        {
            yield return null;
            bool success = !string.IsNullOrEmpty(Oauth.requestToken) && !string.IsNullOrEmpty(pin);
            if (success)
            {
                Oauth.accessToken = pin + "-" + Oauth.consumerKey;
                Oauth.accessTokenSecret = pin + "-" + Oauth.consumerSecret;
            }
            callback(success);
            yield break;
        }

        /// <summary>
        /// Appends "POST url key=value&amp;..." (values escaped) to the outbox. The answer holds the
        /// request's line number in the outbox as "id" and "media_id", and echoes the parameters.
        /// Without an access token it fails with an error list, and so with a token that was not
        /// given to this app (its key and secret) for one PIN.
        /// </summary>
        public static IEnumerator Post(string url, Dictionary<string, string> parameters, TwitterCallback callback)
        {
            yield return null;
            if (string.IsNullOrEmpty(Oauth.accessToken))
            {
                callback(false, "{\"errors\":[{\"code\":215,\"message\":\"Bad Authentication data.\"}]}");
                yield break;
            }
            string suffix = "-" + Oauth.consumerKey;
            if (!Oauth.accessToken.EndsWith(suffix) || Oauth.accessTokenSecret != Oauth.accessToken.Substring(0, Oauth.accessToken.Length - suffix.Length) + "-" + Oauth.consumerSecret)
            {
                callback(false, "{\"errors\":[{\"code\":89,\"message\":\"Invalid or expired token.\"}]}");
                yield break;
            }
            string outbox = Path.Combine(Application.persistentDataPath, "twity-outbox.txt");
            string query = string.Join("&", parameters.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
            File.AppendAllText(outbox, "POST " + url + " " + query + "\n");
            long id = File.ReadLines(outbox).LongCount();

            StringBuilder json = new StringBuilder();
            json.Append("{\"id\":").Append(id).Append(",\"media_id\":").Append(id);
            foreach (KeyValuePair<string, string> p in parameters)
            {
                json.Append(",\"").Append(Escape(p.Key)).Append("\":\"").Append(Escape(p.Value)).Append('"');
            }
            json.Append('}');
            callback(true, json.ToString());
            yield break;
        }

        private static string Escape(string text)
        {
            return System.Text.Json.JsonEncodedText.Encode(text).ToString();
        }
    }
}
