/*
 * Stress-tests ZDatabase by writing fifty numbered string records per frame until the counter
 * passes MaxRecords. It then times reads of the first, middle and last records and shows the
 * results through OnGUI. The stopwatch starts in Start and runs across every frame of writing, so
 * the reported add time includes the time between frames, not only Write calls.
 */
using System;
using System.Text;
using UnityEngine;

public class MaxRecordTest : MonoBehaviour {
	private const string FieldNamePrefix = "Record_{0}";
	private const string RecordText = "This is record {0}";
	private const string GuiAddMsg = "Record Count: {0}";
	private const int MaxRecords = 100000;
	private const int NumRecordsToAdd = 50;
	
	private int RecordCounter = 0;
	private bool IsFinished = false;
	private string GuiMsg = string.Empty;
	private readonly Rect GuiMsgRect = new Rect(0, 0, 400, 500);
	private readonly System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
	
	
	void Start ()
	{
		watch.Start();
	}
	
	void Update ()
	{
		AddRecords();
	}
	
	private void AddRecords()
	{
		if (IsFinished) return;

		// Acts as an if, because the body always returns, so each Update writes one batch. The
		// counter is checked before the batch, so at 100000 one more batch runs and the last key
		// is Record_100050.
		while( RecordCounter <= MaxRecords)
		{
			for (var i = 0; i < NumRecordsToAdd; i ++)
			{
				RecordCounter ++;
				ZDatabase.instance.Write(string.Format(FieldNamePrefix, RecordCounter.ToString().Trim()), string.Format(RecordText, RecordCounter));
			}
			
			GuiMsg = string.Format(GuiAddMsg, RecordCounter);
			return;
		}
		
		IsFinished = true;
		watch.Stop();
		
		var sb = new StringBuilder();
		sb.AppendFormat("Adding Record Time: {0} ms\r\n", watch.ElapsedMilliseconds);
		watch.Reset();
		
		watch.Start();
		var s = ZDatabase.instance.ReadString(string.Format(FieldNamePrefix, "1"));
		watch.Stop();
		sb.AppendFormat("Reading First Record: {0}ms\r\n", watch.ElapsedMilliseconds);
		watch.Reset();
		
		watch.Start();
		// Integer halving: 100050 / 2 reads Record_50025.
		s = ZDatabase.instance.ReadString(string.Format(FieldNamePrefix, (RecordCounter/2).ToString().Trim()));
		watch.Stop();
		sb.AppendFormat("Reading Middle Record: {0}ms\r\n", watch.ElapsedMilliseconds);
		watch.Reset();

		watch.Start();
		s = ZDatabase.instance.ReadString(string.Format(FieldNamePrefix, RecordCounter.ToString().Trim()));
		watch.Stop();
		sb.AppendFormat("Reading Final Record '{0}':  {1}ms", RecordCounter, watch.ElapsedMilliseconds);
		GuiMsg = sb.ToString();
	}
	
	private void OnGUI() {
		if (!string.IsNullOrEmpty(GuiMsg))
		{
			GUI.Label(GuiMsgRect, GuiMsg);
		}
	}
}
