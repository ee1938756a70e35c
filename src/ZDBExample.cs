/*
 * Awake writes a string, int, float and Vector3 to ZDatabase twice, once with Write and once with
 * WriteEnc under a key ending in Enc. OnGUI draws four buttons. Each button reads one pair back
 * with the matching plain and Enc reader and shows both values in a label below.
 */
using System;
using UnityEngine;

public class ZDBExample : MonoBehaviour
{
	/// <summary>
	/// Buttons stack 60 pixels apart with 40-pixel height, leaving 20-pixel gaps. The label starts
	/// at 250, 20 pixels below the last button's bottom edge at 230.
	/// </summary>
	private readonly Rect Button1Rect = new Rect(10, 10, 200, 40);
	private readonly Rect Button2Rect = new Rect(10, 70, 200, 40);
	private readonly Rect Button3Rect = new Rect(10, 130, 200, 40);
	private readonly Rect Button4Rect = new Rect(10, 190, 200, 40);
	private readonly Rect DisplayRect = new Rect(10, 250, 350, 120);
	/// <summary>
	/// Kept between OnGUI calls because GUI.Button returns true only on the click event. The last
	/// read stays shown until another button is pressed.
	/// </summary>
	private string DisplayMsg = string.Empty;
	
	void Awake()
	{
		ZDatabase.instance.Write("String1", "This is string 1");
		ZDatabase.instance.WriteEnc("String1Enc", "This is string 1, encrypted");
		
		// The plain and Enc values differ (12345 and 54321), so the displayed pair shows which key
		// each reader used.
		ZDatabase.instance.Write("Int1", 12345);
		ZDatabase.instance.WriteEnc("Int1Enc", 54321);
		
		ZDatabase.instance.Write("Float1", 12345.67f);
		ZDatabase.instance.WriteEnc("Float1Enc", 76543.21f);
		
		var v3 = new Vector3(10, 20, 30);
		ZDatabase.instance.Write("Vector3", v3);
		ZDatabase.instance.WriteEnc("Vector3Enc", v3);
	}
	
	private void OnGUI()
	{
		if (GUI.Button(Button1Rect, "Read String"))
		{
			DisplayMsg = string.Format("String1: '{0}'\r\nString1Enc: '{1}'",
			                           ZDatabase.instance.ReadString("String1"),
			                           ZDatabase.instance.ReadEncString("String1Enc"));
		}
		
		if (GUI.Button(Button2Rect, "Read Int"))
		{
			DisplayMsg = string.Format("Int1: '{0}'\r\nInt1Enc: '{1}'",
			                           ZDatabase.instance.ReadInt("Int1", 0),
			                           ZDatabase.instance.ReadEncInt("Int1Enc", 0));
		}
		
		if (GUI.Button(Button3Rect, "Read Float"))
		{
			DisplayMsg = string.Format("Float1: '{0}'\r\nFloat1Enc: '{1}'",
			                           ZDatabase.instance.ReadFloat("Float1", 0),
			                           ZDatabase.instance.ReadEncFloat("Float1Enc", 0));
		}
		
		if (GUI.Button(Button4Rect, "Read Vector3"))
		{
			DisplayMsg = string.Format("Vector3: '{0}'\r\nVector3Enc: '{1}'",
			                           ZDatabase.instance.ReadVector3("Vector3"),
			                           ZDatabase.instance.ReadEncVector3("Vector3Enc"));
		}
				

		if (!string.IsNullOrEmpty(DisplayMsg))
		{
			GUI.Label(DisplayRect, DisplayMsg);
		}
	}
}
