/*
 * Exercises DeepLinkService through its public methods, using the static Preferences store as the
 * only channel for inputs and stored results. Each test seeds the keys it reads before calling,
 * because values left by earlier tests stay in the store. The deepcheck tests depend on timing: a
 * link written a second after the call must still be picked up, while a first open with no link
 * ends with the scheme. checkA is fed by a local HttpListener that returns a fixed JSON config.
 */
using System.Net;
using mypclXam;
using Xamarin.Essentials;
using Xunit;

// One class: Preferences is static, so the tests run one at a time.
public class DeepLinkServiceTests
{
	readonly DeepLinkService service = new DeepLinkService();

	/// <summary>
	/// Builds the expected URL from whatever ids and dlink are stored at call time, so its result
	/// depends on when it is called.
	/// </summary>
	string ads() => service.buildurl("en", "p", "dv", "d1");

	Task<string> deep(bool orgaSupport) => service.deepcheckAsync(orgaSupport, "en", "p", "dv", "d1", "myapp://");

	[Fact]
	public void checkurlSortsLinks()
	{
		Assert.Equal(0, service.checkurl("https://x", "myapp://"));
		Assert.Equal(1, service.checkurl("myapp://open?page%3Dhome", "myapp://"));
		Assert.Equal("page=home", Preferences.Get("schemeurl", ""));
		Assert.Equal(2, service.checkurl("myapp://open", "myapp://"));
		Assert.Equal(2, service.checkurl("other://x", "myapp://"));
		Assert.Equal("other://x", Preferences.Get("schemeurl", ""));
	}

	[Fact]
	public void buildurlUsesStoredIds()
	{
		Preferences.Set("adjid", "a1");
		Preferences.Set("advid", "g1");
		Preferences.Set("dlink", "https://l/x?a=1&b=2");
		// dlink is percent-encoded into referringLink, for example & becomes %26 and : becomes
		// %3A.
		Assert.Equal("https://d1.cloudfront.net/?packageName=p&AdjustId=a1&flowName=xamBA&lang=en&deviceId=dv&isPremium=false&gpsAdid=g1&referringLink=https%3A%2F%2Fl%2Fx%3Fa%3D1%26b%3D2", ads());
	}

	[Fact]
	public async Task deepcheckWaitsForLinkOnFirstOpen()
	{
		Preferences.Set("isopen", "");
		Preferences.Set("dlink", "");
		var result = deep(false);
		await Task.Delay(1000);
		Preferences.Set("dlink", "https://l/x");
		// ads() runs after dlink is set, so it matches the link the waiting call picked up.
		Assert.Equal(ads(), await result);
		Assert.Equal("yes", Preferences.Get("isopen", ""));
	}

	[Fact]
	public async Task deepcheckLaterOpenWithoutLink()
	{
		Preferences.Set("isopen", "yes");
		Preferences.Set("dlink", "");
		Assert.Equal("myapp://", await deep(false));
		// With dlink empty, orgaSupport true yields the ads URL, while false yields the scheme.
		Assert.Equal(ads(), await deep(true));
	}

	[Fact]
	public async Task deepcheckFirstOpenWithoutLinkTimesOut()
	{
		Preferences.Set("isopen", "");
		Preferences.Set("dlink", "");
		Assert.Equal("myapp://", await deep(false));
		Assert.Equal("yes", Preferences.Get("isopen", ""));
	}

	[Fact]
	public async Task checkAStoresIdsOfActivePackageOnly()
	{
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:8391/");
		listener.Start();
		_ = Task.Run(async () =>
		{
			var body = "{\"on\":{\"active\":true,\"Banner\":\"b\",\"Inter\":\"i\",\"img\":\"m\",\"url\":\"u\"},\"off\":{\"active\":false}}"u8.ToArray();
			while (true)
			{
				var context = await listener.GetContextAsync();
				context.Response.Close(body, false);
			}
		});
		Preferences.Set("configurl", "http://127.0.0.1:8391/");
		Assert.True(await service.checkA("on", "us"));
		Assert.Equal("b i m u", string.Join(" ", new[] { "banner", "inter", "img", "ur" }.Select(k => Preferences.Get(k, ""))));
		Assert.False(await service.checkA("off", "us"));
		Assert.False(await service.checkA("none", "us"));
		// The same active package is refused for country LB.
		Assert.False(await service.checkA("on", "LB"));
		listener.Stop();
		// With the listener stopped the call fails, yet banner keeps the value stored earlier.
		Assert.False(await service.checkA("on", "us"));
		Assert.Equal("b", Preferences.Get("banner", ""));
	}
}
