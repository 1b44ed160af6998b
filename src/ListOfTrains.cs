/*
 * Keeps one shared registry of running locomotives and unresolved crashes, forwards train events
 * to an optional listener and serializes both sets for saving. GetInstance creates it on first use
 * and Clear drops it, so the next call starts with empty sets and no listener.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListOfTrains
{
	private ITrainNotification trainNotify;
	/// <summary>
	/// A set, so reporting the same crash twice stores it once.
	/// </summary>
	private HashSet<CrashInfo> listOfCrashes = new HashSet<CrashInfo>();
	private HashSet<LocomotiveScript> listOfTrains = new HashSet<LocomotiveScript>();
	private static ListOfTrains instance = null;
	public ListOfTrains ()
	{
	}
	public static void Clear()
	{
		instance = null;
	}
	public static ListOfTrains GetInstance()
	{
		if(instance  == null)
		{
			instance = new ListOfTrains ();
		}
		return instance;
	}
	public void SetTrainNotification(ITrainNotification in_trainNotify)
	{
		trainNotify = in_trainNotify;
	}
	public void OnTrainOut()
	{
		if(trainNotify!=null)
		{
			trainNotify.OnTrainOut();
		}
	}
	/// <summary>
	/// The listener is notified even when the crash is already recorded.
	/// </summary>
	public void OnTrainCrashed(CrashInfo objectCrash)
	{
		if (trainNotify != null) {
			trainNotify.OnTrainCrashed();
		}
		listOfCrashes.Add (objectCrash);
	}
	public void OnTrainArchieved(LocomotiveScript.ColorOfTrain clr, List<int> listOfTypeCarriages)
	{
		if (trainNotify != null) {
			trainNotify.OnTrainArchieved (clr, listOfTypeCarriages);
		}
	}
	/// <summary>
	/// Notifies even if the crash was never recorded; Remove then does nothing.
	/// </summary>
	public void OnCrashFixed(CrashInfo objectCrash)
	{
		if (trainNotify != null) {
			trainNotify.OnCrashFixed();
		}
		listOfCrashes.Remove (objectCrash);
	}
	/// <summary>
	/// Appends to the caller's list without clearing it, in the set's enumeration order.
	/// </summary>
	public void GetListCrashes(ref List<LevelSerializer.CrashInfo> listCrashes)
	{
		foreach(var temp in listOfCrashes)
		{
			listCrashes.Add (temp.Serialize());
		}
	}
	public void GetListTrains(ref List<LevelSerializer.LocomotiveInfo> listTrains)
	{
		foreach(var temp in listOfTrains)
		{
			listTrains.Add (temp.Serialize ());
		}
	}
	public void AddTrain(LocomotiveScript loco)
	{
		listOfTrains.Add (loco);
	}
	public void RemoveTrain(LocomotiveScript loco)
	{
		listOfTrains.Remove (loco);
	}


}
