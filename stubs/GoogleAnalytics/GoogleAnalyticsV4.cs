// Stand-in for Google Analytics' GoogleAnalyticsV4 component (on the "Prefabs/GAv4" prefab): no hits
// are sent; the ones the game logs are kept in Hits, in order, for tests to read.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public static GoogleAnalyticsV4 instance;

	public bool dryRun;

	private readonly List<string> _hits = new List<string>();

	// Host/test read-out: "screen: <title>", "event: <category>/<action>/<label>/<value>",
	// "exception: <description>", "item: ...", "transaction: ...", "session start", "session stop".
	public IReadOnlyList<string> Hits
	{
		get { return _hits; }
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void StartSession()
	{
		_hits.Add("session start");
	}

	public void StopSession()
	{
		_hits.Add("session stop");
	}

	public void DispatchHits()
	{
	}

	public void LogScreen(string title)
	{
		_hits.Add("screen: " + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		_hits.Add("event: " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value.ToString(CultureInfo.InvariantCulture));
	}

	public void LogException(string exceptionDescription, bool isFatal)
	{
		_hits.Add("exception: " + exceptionDescription);
	}

	public void LogItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode)
	{
		_hits.Add("item: " + transID + "/" + name + "/" + sku + "/" + category + "/" + price.ToString(CultureInfo.InvariantCulture) + "/" +
			quantity.ToString(CultureInfo.InvariantCulture) + "/" + currencyCode);
	}

	public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
	{
		_hits.Add("transaction: " + transID + "/" + affiliation + "/" + revenue.ToString(CultureInfo.InvariantCulture) + "/" + currencyCode);
	}
}
