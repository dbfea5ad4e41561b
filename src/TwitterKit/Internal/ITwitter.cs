/*
 * Platform bridge contract to initialise with consumer credentials, log in or out, read the
 * session, request email and compose posts.
 */
using TwitterKit.Unity;

namespace TwitterKit.Internal
{
	// InternalTwitter用のinterface
	internal interface ITwitter
	{
		void Init(string consumerKey, string consumerSecret);
		void LogIn();
		void LogOut();
		TwitterSession Session();
		void RequestEmail(TwitterSession session);
		void Compose(TwitterSession session, string imageUri, string text, string[] hashtags);
	}
}
