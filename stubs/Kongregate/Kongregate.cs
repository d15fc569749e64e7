// Stand-in for the web portal's statistics service: it keeps and logs the values submitted.
using System.Collections.Generic;
using UnityEngine;

public static class Kongregate
{
	public static readonly List<KeyValuePair<string, int>> submitted = new List<KeyValuePair<string, int>>();

	public static void SubmitStatistic(string statName, int value)
	{
		submitted.Add(new KeyValuePair<string, int>(statName, value));
		Debug.Log("Kongregate: " + statName + " = " + value);
	}
}
