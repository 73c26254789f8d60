// Stand-in for the Flurry SDK's analytics plug-in (FlurryBinding): logs each event with its parameters.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryBinding
{
	public static void logEventWithParameters(string a_event, Dictionary<string, string> a_params, bool a_timed)
	{
		List<string> l_params = new List<string>();
		foreach (KeyValuePair<string, string> l_param in a_params)
		{
			l_params.Add(l_param.Key + "=" + l_param.Value);
		}
		Debug.Log("[FlurryBinding] logEventWithParameters " + a_event + " {" + string.Join(", ", l_params) + "} timed=" + a_timed);
	}
}
