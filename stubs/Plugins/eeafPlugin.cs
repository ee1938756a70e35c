// Stand-in for the eeaf ad-tracking plugin: logs each report it would send (and keeps it for tests).
using System.Collections.Generic;
using UnityEngine;

public static class eeafPlugin
{
	internal static readonly List<string> Reported = new List<string>();

	public static void ADINIT() { Report("ADINIT"); }

	public static void CPI(string csid, string scheme, string option, string uid)
	{
		Report("CPI csid=" + csid + " scheme=" + scheme + " option=" + option + " uid=" + uid);
	}

	public static void DAU(string csid) { Report("DAU csid=" + csid); }

	public static void CPA(string csid, string point, string uid, string sales)
	{
		Report("CPA csid=" + csid + " point=" + point + " uid=" + uid + " sales=" + sales);
	}

	private static void Report(string line)
	{
		Reported.Add(line);
		Debug.Log("eeaf " + line);
	}
}
