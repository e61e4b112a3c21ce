// Stand-in for Twity.Oauth (the Twity web-API client): the app and user credentials that sign
// requests, and the page where the user authorizes the app.
namespace Twity
{
    public static class Oauth
    {
        public static string consumerKey { get; set; }
        public static string consumerSecret { get; set; }
        public static string accessToken { get; set; }
        public static string accessTokenSecret { get; set; }

        internal static string requestToken { get; set; }

        /// <summary>The authorization page for the current request token.</summary>
        public static string authorizeURL
        {
            get { return "https://api.twitter.com/oauth/authorize?oauth_token=" + requestToken; }
        }
    }
}
