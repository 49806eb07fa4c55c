// The app's part. Arguments: URL SCHEME PACKAGE COUNTRY [DEEPLINK]
using mypclXam;
using Xamarin.Essentials;

// What the app's SDKs would hand the service.
Preferences.Set("adjid", "adjust-123");
Preferences.Set("advid", "gaid-456");
Preferences.Set("configurl", "http://127.0.0.1:8000/apps/test.json");

var service = new DeepLinkService();
Console.WriteLine($"checkurl: {service.checkurl(args[0], args[1])} schemeurl: {Preferences.Get("schemeurl", "")}");
Console.WriteLine($"checkA: {await service.checkA(args[2], args[3])} banner: {Preferences.Get("banner", "")} inter: {Preferences.Get("inter", "")} img: {Preferences.Get("img", "")} ur: {Preferences.Get("ur", "")}");
var deep = service.deepcheckAsync(false, "en", args[2], "device-1", "d1abc", args[1]);
if (args.Length > 4)
{
	// The deferred-link callback.
	await Task.Delay(1000);
	Preferences.Set("dlink", args[4]);
}
Console.WriteLine($"deepcheckAsync: {await deep}");
