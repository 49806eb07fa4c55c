/*
 * Picks the start URL for a Xamarin app from deep-link state held in Xamarin.Essentials
 * Preferences, and reads a remote JSON config for ad settings. deepcheckAsync waits for a "dlink"
 * preference and then returns either a URL from buildurl or the given scheme. checkurl classifies
 * an incoming URL and records "schemeurl", "fromscheme" and "showads". checkA fetches the config
 * and stores ad values. The methods share state only through Preferences keys.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace mypclXam
{
	public class DeepLinkService
	{
		public DeepLinkService()
		{
		}

		/// <summary>
		/// Only referringLink is URL-encoded; unset adjid, advid or dlink preferences add empty
		/// values.
		/// </summary>
		public string buildurl(string lang, string pkgname, string deviceid,string htmllink)
		{
			string ads_url = "https://" + htmllink + ".cloudfront.net/";

			ads_url = ads_url + "?packageName=" + pkgname;
			ads_url = ads_url + "&AdjustId=" + Preferences.Get("adjid","");
			ads_url = ads_url + "&flowName=xamBA&lang=" + lang + "&deviceId="+ deviceid + 
				 "&isPremium=false&gpsAdid=" + Preferences.Get("advid","") + "&referringLink=" + WebUtility.UrlEncode(Preferences.Get("dlink",""));


			return ads_url;
		}

		public async Task<string> deepcheckAsync( bool orgaSupport, string lang, string pkgname, string deviceid,string htmllink,string scheme)
		{
			bool isvalid = false;
			// On first run this polls for dlink up to 24 times at 500 ms, about 12 seconds.
			if (Preferences.Get("isopen", "") != "yes")
			{
				int i = 0;
				while (i < 24)
				{
					if (Preferences.Get("dlink", "") == "")
					{
						await Task.Delay(500);
						i++;
					}
					else
					{
						// Setting i to 25 makes the check below pass too, so isopen is marked
						// after a found link as well as after a timeout.
						i = 25;
						break;
					}
				}
				if (i >= 24)
				{
					Preferences.Set("isopen","yes");
					if (Preferences.Get("dlink", "") != "")
					{
						isvalid = true;
					}
				}
			}
			else
			{
				if (Preferences.Get("dlink", "") != "")
				{
					isvalid = true;
				}
			}
			// A URL is returned when dlink is set or orgaSupport is true; only otherwise does the
			// scheme come back.
			if (!isvalid & orgaSupport)
			{
				return buildurl(lang,pkgname,deviceid,htmllink);
			}
			else
			{
				if (isvalid)
				{
					return buildurl(lang,pkgname,deviceid,htmllink);
				}
				else
				{
					return scheme;
				}
			}
		}
		public int checkurl(string url,string scheme)
		{
			int result = 0;
				if (url.StartsWith("http"))
				{
					return 0;
				}

			if (url.StartsWith(scheme))
			{
                 string[] parts=url.Split('?');
					// With no '?', parts[1] throws and the catch turns ads on instead.
					try
					{
						Preferences.Set("schemeurl",WebUtility.UrlDecode(parts[1]));
				        Preferences.Set("fromscheme", false);
					    Preferences.Set("showads", false);

						result = 1;
					}
					catch
					{
				Preferences.Set("showads", true);
						result = 2;
					}
				
			}
			else
			{
                Preferences.Set("schemeurl",url);
				Preferences.Set("fromscheme", true);
				Preferences.Set("showads", false);
				return 2;
			}
			return result;
		}

public async Task<bool> checkA(string pkg,string country)
{
	bool active = false;
	// Country "lb", in any case, skips the fetch and yields false.
	if (country.ToLower() != "lb")
	{
		try
		{
			using var client = new HttpClient();
			using HttpResponseMessage response = await client.GetAsync(Preferences.Get("configurl", "https://cdn.example/apps/test.json"));
				response.EnsureSuccessStatusCode();
				string result = await response.Content.ReadAsStringAsync();
				try
				{
					Dictionary<string, Object> res = JsonConvert.DeserializeObject<Dictionary<string, Object>>(result);
					try
					{
						// Any missing key, bad JSON or network error is swallowed. If active
						// parses true but a later key is missing, true is still returned with only
						// the earlier keys stored.
						Dictionary<string, Object> model = JsonConvert.DeserializeObject<Dictionary<string, Object>>(res[pkg].ToString());
						active = bool.Parse(model["active"].ToString());
				if (active)
				{
					Preferences.Set("banner",model["Banner"].ToString());
					Preferences.Set("inter",model["Inter"].ToString());
					Preferences.Set("img",model["img"].ToString());
					Preferences.Set("ur",model["url"].ToString());
				}
					}
					catch
					{
					}
				}
				catch
				{
				}
					}
		catch
		{
		}
	}
	return active;
}
	}
}
