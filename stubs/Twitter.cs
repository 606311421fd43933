// Stand-in for Masa.TwitterLibrary and Codeplex.OAuth: Twitter is a server that cannot be had here.
// Nothing touches the network: each posted status is appended to twitter_posts.txt in the working
// directory, then the success callback is called once, on another thread.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Codeplex.OAuth
{
	public class AccessToken
	{
		public string Key { get; set; }
		public string Secret { get; set; }
	}
}

namespace Masa.TwitterLibrary
{
	public class TwitterAuthorizer
	{
		public TwitterAuthorizer(string consumerKey, string consumerSecret)
		{
		}
	}

	public class TwitterClient
	{
		static readonly object fileLock = new object();

		public TwitterClient(string consumerKey, string consumerSecret, string accessKey, string accessSecret)
		{
		}

		public void Post(string text, Action<string> onOk)
		{
			Post(text, onOk, e => { });
		}

		public void Post(string text, Action<string> onOk, Action<Exception> onErr)
		{
			Task.Run(() =>
			{
				try
				{
					lock (fileLock)
					{
						File.AppendAllText("twitter_posts.txt", text + "\n");
					}
				}
				catch (Exception e)
				{
					onErr(e);
					return;
				}
				onOk(text);
			});
		}
	}
}
