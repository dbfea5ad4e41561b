// Stand-in for Firebase Authentication (namespaces Firebase and Firebase.Auth): nobody is ever signed
// in. CurrentUser is null and every sign-in or link task fails with a FirebaseException; SignOut
// changes nothing. Written from the project's callers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
	public class FirebaseException : Exception
	{
		public FirebaseException(int errorCode, string message) : base(message)
		{
			ErrorCode = errorCode;
		}

		public int ErrorCode { get; private set; }
	}
}

namespace Firebase.Auth
{
	public enum AuthError
	{
		None = 0,
		Failure = 1,
		NetworkRequestFailed = 2
	}

	public interface IUserInfo
	{
		string DisplayName { get; }
		string Email { get; }
		Uri PhotoUrl { get; }
		string ProviderId { get; }
		string UserId { get; }
	}

	public class Credential
	{
		internal Credential(string provider)
		{
			Provider = provider;
		}

		public string Provider { get; private set; }
	}

	public static class GoogleAuthProvider
	{
		public static Credential GetCredential(string idToken, string accessToken)
		{
			// Both tokens are ignored in this stub and only the provider ID is kept, unlike the
			// Firebase SDK, whose credential carries the tokens.
			return new Credential("google.com");
		}
	}

	public static class TwitterAuthProvider
	{
		public static Credential GetCredential(string token, string secret)
		{
			// The token and secret are likewise ignored.
			return new Credential("twitter.com");
		}
	}

	/// <summary>No instance is ever made by the stand-in; the type is what the callers hold.</summary>
	public class FirebaseUser : IUserInfo
	{
		FirebaseUser()
		{
		}

		/// <summary>
		/// Profile properties give fixed nulls and false here, where the SDK reports the signed-in
		/// account's data.
		/// </summary>
		public string DisplayName { get { return null; } }
		public string Email { get { return null; } }
		public Uri PhotoUrl { get { return null; } }
		public string ProviderId { get { return null; } }
		public string UserId { get { return null; } }
		public bool IsAnonymous { get { return false; } }
		public bool IsEmailVerified { get { return false; } }
		public string PhoneNumber { get { return null; } }
		public IEnumerable<IUserInfo> ProviderData { get { return new IUserInfo[0]; } }

		public Task<string> TokenAsync(bool forceRefresh)
		{
			return FirebaseAuth.NotSignedIn<string>();
		}

		public Task ReloadAsync()
		{
			return FirebaseAuth.NotSignedIn<object>();
		}

		public Task<FirebaseUser> LinkWithCredentialAsync(Credential credential)
		{
			return FirebaseAuth.NotSignedIn<FirebaseUser>();
		}
	}

	public class FirebaseAuth
	{
		static readonly FirebaseAuth defaultInstance = new FirebaseAuth();

		public static FirebaseAuth DefaultInstance { get { return defaultInstance; } }

		/// <summary>Never raised: the signed-in state never changes.</summary>
		public event EventHandler StateChanged;

		public FirebaseUser CurrentUser { get { return null; } }

		public Task<FirebaseUser> SignInAnonymouslyAsync()
		{
			return NotSignedIn<FirebaseUser>();
		}

		public Task<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
		{
			return NotSignedIn<FirebaseUser>();
		}

		public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
		{
			return NotSignedIn<FirebaseUser>();
		}

		public void SignOut()
		{
		}

		internal static Task<T> NotSignedIn<T>()
		{
			return Task.FromException<T>(new FirebaseException((int)AuthError.Failure, "Firebase sign-in is not available in this build."));
		}
	}
}
