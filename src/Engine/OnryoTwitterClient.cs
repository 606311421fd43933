/*
 * Creates the Twitter client from an access token stored in an XML file in the working directory.
 * Save writes a twitter root with key, secret and name elements, and Load reads the same element
 * names back, returning null when the file is absent. The constructor is private, so instances
 * come only from Load.
 */
using System.IO;
using System.Xml.Linq;
using Masa.TwitterLibrary;
using Codeplex.OAuth;

namespace ObdaDor.Onryo.Engine
{
	class OnryoTwitterClient : TwitterClient
	{
		private const string ConsumerKey = "YOUR_CONSUMER_KEY";
		private const string ConsumerSecret = "YOUR_CONSUMER_SECRET";

		private const string ConfigPath = "twitter_config.xml";
		private const string AccessKeyName = "key";
		private const string AccessSecretName = "secret";
		private const string UserNameName = "name";

		public readonly string UserName;

		/// <summary>
		/// Configからクライアントを作成して返す.
		/// </summary>
		public static OnryoTwitterClient Load() {
			//認証データがない場合はnull.
			if (!File.Exists(ConfigPath)) {
				return null;
			}
			var xml = File.ReadAllText(ConfigPath);
			var config = XDocument.Parse(xml).Root;
			// If any of these elements is missing, Element returns null and the Value read throws.
			var key = config.Element(AccessKeyName).Value;
			var sec = config.Element(AccessSecretName).Value;
			var userName = config.Element(UserNameName).Value;
			return new OnryoTwitterClient(key, sec, userName);
		}

		public static void Save(AccessToken token, string user) {
			var config = new XDocument(
				new XDeclaration("1.0", "utf-8", "yes"),
				new XElement("twitter"));
			config.Root.Add(
				new XElement(AccessKeyName, token.Key),
				new XElement(AccessSecretName, token.Secret),
				new XElement(UserNameName, user)
			);
			config.Save(ConfigPath);
		}

		public static TwitterAuthorizer GetAuthorizer() {
			// Needs only the consumer credentials, unlike the client, which also takes the stored
			// access pair.
			return new TwitterAuthorizer(ConsumerKey, ConsumerSecret);
		}

		private OnryoTwitterClient(string accessKey, string accessSecret, string user)
			: base(ConsumerKey, ConsumerSecret, accessKey, accessSecret) {
			UserName = user;
		}

	}
}
