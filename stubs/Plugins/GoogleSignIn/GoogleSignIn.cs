// Stand-in for the Google Sign-In plug-in (namespace Google): nobody is ever signed in. SignIn and
// SignInSilently answer a task faulted with a GoogleSignIn.SignInException; SignOut and Disconnect do
// nothing. Written from the project's callers.
using System;
using System.Threading.Tasks;

namespace Google
{
	public class GoogleSignInConfiguration
	{
		public string WebClientId;
		public bool RequestIdToken;
		public bool UseGameSignIn;
	}

	/// <summary>No instance is ever made by the stand-in; the type is what the callers receive.</summary>
	public class GoogleSignInUser
	{
		GoogleSignInUser()
		{
		}

		public string DisplayName { get { return null; } }
		public string IdToken { get { return null; } }
	}

	public enum GoogleSignInStatusCode
	{
		SignInRequired,
		Canceled
	}

	public class GoogleSignIn
	{
		static readonly GoogleSignIn defaultInstance = new GoogleSignIn();

		public static GoogleSignInConfiguration Configuration { get; set; }
		public static GoogleSignIn DefaultInstance { get { return defaultInstance; } }

		public class SignInException : Exception
		{
			public SignInException(GoogleSignInStatusCode status, string message) : base(message)
			{
				Status = status;
			}

			public GoogleSignInStatusCode Status { get; private set; }
		}

		public Task<GoogleSignInUser> SignIn()
		{
			return Task.FromException<GoogleSignInUser>(
				new SignInException(GoogleSignInStatusCode.Canceled, "Google sign-in is not available in this build."));
		}

		public Task<GoogleSignInUser> SignInSilently()
		{
			return Task.FromException<GoogleSignInUser>(
				new SignInException(GoogleSignInStatusCode.SignInRequired, "No Google account is signed in."));
		}

		public void SignOut()
		{
		}

		public void Disconnect()
		{
		}
	}
}
