// Stand-in for Unity Ads' UnityEngine.Advertisements.ShowOptions: the callback told how an ad ended.
using System;

namespace UnityEngine.Advertisements
{
	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}
}
