using System.IO;
using Xunit;

namespace Fenrivel.Tests
{
	public class OnlineTests
	{
		private static string SignedUp()
		{
			string data = HostProcess.NewDataFolder();
			Directory.CreateDirectory(data);
			File.WriteAllText(Path.Combine(data, "facebook.json"), "{\"id\": \"1001\", \"first_name\": \"Ana\", \"last_name\": \"Rider\", \"access_token\": \"token-1001\"}");
			return data;
		}

		[Fact]
		public void ASignInIsKeptAcrossStartsUntilLogout()
		{
			string data = SignedUp();
			HostProcess.Run(data, "tap _englishButton", "run 4", "tap m_loginButtonCallback", "run 5");

			string second = HostProcess.Run(data, "run 4", "show", "tap m_logoutCallback", "run 2");
			Assert.Contains("scene TitleScene", second);
			Assert.Contains("m_logoutCallback", second);
			Assert.DoesNotContain("FacebookLoginPopup", second);

			Assert.Contains("FacebookLoginPopup\n        m_loginButtonCallback", HostProcess.Run(data, "run 4", "show"));
		}
	}
}
