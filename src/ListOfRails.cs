/*
 * Keeps one shared registry of the rail pieces on the grid, both built rails and planned projects,
 * each split into quarter and straight dictionaries under the same integer key. Placement code
 * asks CheckAppendRail2 whether a cell can take a piece and GetNeighbours which built pieces its
 * two sides would touch. It then calls AppendRail, which expects those neighbours and types as
 * GetNeighbours fills them; AppendRail stores the piece, copies switch references, links it both
 * ways with nearby rails and updates signals at its two endpoints. Fixed int tables hold
 * per-orientation neighbour offsets in rows of five, and save/load code reads rails and switch
 * states back out.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ListOfRails
{
	/// <summary>
	/// Optional listener for build events; while it is null every Notify call and AppendRailProject
	/// skip the callback.
	/// </summary>
	private IRailDragNotification railDragNotification;
	/// <summary>
	/// Optional extra rule, consulted only as the last step of CheckAppendRail2.
	/// </summary>
	private IAdditionalCheckRailsBuild additionalCheckRailsBuild;

	/// <summary>
	/// Built rails keyed by rotation*1000 + ceilx*10 + ceilz; a rail at cell (3,2) turned 135 gives
	/// 135000 + 30 + 2 = 135032. Quarter and straight pieces use separate dictionaries, so one key
	/// can appear in both.
	/// </summary>
	private SortedDictionary <int, IRailForBuild> railsQuarter;	
	private SortedDictionary <int, IRailForBuild> railsStraight;
	/// <summary>
	/// Planned rails not yet built, under the same key scheme; removeProjectRail removes an entry
	/// from its dictionary and from railsProjectAll together.
	/// </summary>
	private SortedDictionary <int, RailProject> railsProjectQuarter;
	private SortedDictionary<int, RailProject> railsProjectStraight;
	/// <summary>
	/// The same project rails in insertion order, which decides what GetFirstProjectRail returns.
	/// </summary>
	private List<RailProject> railsProjectAll;
	/// <summary>
	/// Keys of the bonus pieces, in the same key scheme.
	/// </summary>
	private HashSet<int> railsBonus;

	/// <summary>
	/// Created lazily by GetInstance, because the constructor is private.
	/// </summary>
	private static ListOfRails instance = null;

	private ListOfRails ()
	{
		railsQuarter   		  = new SortedDictionary <int, IRailForBuild>();		
		railsStraight  		  = new SortedDictionary <int, IRailForBuild>();		
		railsProjectQuarter   = new SortedDictionary <int, RailProject> ();
		railsProjectStraight  = new SortedDictionary <int, RailProject> ();
		railsProjectAll		  = new List<RailProject> ();
		railsBonus			  = new HashSet<int> ();
	}

	/// <summary>
	/// Drops the registry, so the next GetInstance builds one with empty collections and no
	/// listeners.
	/// </summary>
	public static void Clear()
	{
		instance = null;
	}

	public void SetDragNotification (IRailDragNotification in_railDragNotification)
	{
		railDragNotification = in_railDragNotification;
	}
	public void SetAdditionalCheckRailsBuild (IAdditionalCheckRailsBuild in_additionalCheckRailsBuild)
	{
		additionalCheckRailsBuild= in_additionalCheckRailsBuild;
	}
	public void NotifyRailFinishBuild (int ceilx, int ceilz, int rotation, bool isQuarter)
	{
		if (railDragNotification != null) 
		{
			railDragNotification.OnRailFinishBuild (ceilx, ceilz, rotation, isQuarter);
		}
	}
	public void NotifyRailStartBuild (int ceilx, int ceilz, int rotation, bool isQuarter)
	{
		if (railDragNotification != null) 
		{
			railDragNotification.OnRailStartBuild (ceilx, ceilz, rotation, isQuarter);
		}
	}

	public void ClearRailBonus()
	{
		railsBonus.Clear ();
	}
	/// <summary>
	/// Returns false when a bonus piece already holds this key.
	/// </summary>
	public bool AddRailBonusRail(int ceilx, int ceilz, int rotation)
	{
		// HashSet.Add returns false for a key already present, so a duplicate leaves the set
		// unchanged.
		return railsBonus.Add (rotation * 1000 + ceilx * 10 + ceilz);
	}

	public static ListOfRails GetInstance()
	{
		if(instance  == null)
		{
			instance = new ListOfRails ();
		}
		return instance;
	}
		
	/// <summary>
	/// TryGetValue leaves obj null on a miss, so the result is null when no piece of that kind sits
	/// at the key.
	/// </summary>
	public Rail GetRail (int ceilx, int ceilz, int rotation, bool isQuarter)
	{
		IRailForBuild obj;
		if(isQuarter)
		{
			railsQuarter.TryGetValue(rotation*1000+ceilx*10+ceilz, out obj);
		}
		else
		{
			railsStraight.TryGetValue(rotation*1000+ceilx*10+ceilz, out obj);
		}

		return (Rail)obj;
	}

	/// <summary>
	/// Takes an already built key such as 45032 instead of separate cell and rotation values.
	/// </summary>
	public Rail GetRail (int index, bool isQuarter)
	{
		IRailForBuild obj;
		if(isQuarter)
		{
			railsQuarter.TryGetValue(index, out obj);
		}
		else
		{
			railsStraight.TryGetValue(index, out obj);
		}

		return (Rail)obj;
	}
	/// <summary>
	/// Rebuilds the key from the project's own stored fields, so these must match the values passed
	/// to AppendRailProject.
	/// </summary>
	public void removeProjectRail(RailProject rp)
	{
		railsProjectAll.Remove (rp);
		if (rp.b_isQuarter) {
			railsProjectQuarter.Remove (rp.m_rotation * 1000 + rp.mceilx * 10 + rp.mceilz);
		} else {
			railsProjectStraight.Remove (rp.m_rotation * 1000 + rp.mceilx * 10 + rp.mceilz);
		}
	}
	/// <summary>
	/// Returns null when no project is pending.
	/// </summary>
	public RailProject GetFirstProjectRail()
	{
		if(railsProjectAll.Count>0)
		{
			return railsProjectAll[0];
		}
		return null;
	}

	/// <summary>
	/// One rail found next to a point, with the side that meets the point: 0 selects the beg signal
	/// calls, anything else the end ones.
	/// </summary>
	private struct Rail_and_side
	{
		public Rail rl;
		public int isBeg;
	}
	/// <summary>
	/// Rows of five: table flag (1 = quarter, 0 = straight), neighbour rotation, dx, dz, and the
	/// neighbour type that GetNeighbours reports (AppendRail reads 0 as the neighbour's beg side, 1
	/// as its end). Each orientation owns four rows (20 ints): rows 1-2 are beg-side candidates,
	/// rows 3-4 end-side. For a quarter at 135 the block starts at 20, and its first row
	/// 1,225,-2,2,1 means a quarter at 225 in cell (ceilx-2, ceilz+2) meeting with its end.
	/// </summary>
	private static int[] settingsForAppend=
	{
		1,135,-2,-2,1,      0,315,-2,0,1,       1,315,-2,2,0,       0,45,-1,1,0,
		1,225,-2,2,1,       0,45,0,2,1,         1,45,2,2,0,         0,315,0,2,1,
		1,315,2,2,1,        0,315,1,1,0,        1,135,2,-2,0,       0,45,2,0,1,
		1,45,2,-2,1,        0,45,1,-1,0,        1,225,-2,-2,0,      0,315,-1,-1,0,
		1,315,-1,1,0,       1,45,1,-1,1,        1,135,0,-2,0,       1,225,-2,0,1,
		1,315,1,1,1,        1,225,-1,-1,0,      1,45,2,0,0,         1,135,0,-2,1
	};
	/// <summary>
	/// Same five-value rows, but six per orientation (30 ints) for the link loop in AppendRail: the
	/// first three rows attach to the new rail's beg, the last three to its end. The fifth value
	/// picks whether the neighbour receives the new rail on its beg (0) or end (1) side.
	/// </summary>
	private static int[] settings=
	{
		1,315,0,0,1,         0,315,-1,-1,0,       1,225,-2,-2,0,       1,225,-2,2,1,       0,45,0,2,1,         1,135,0,0,0,
		1,315,-2,2,0,        0,45,-1,1,0,         1,45,0,0,1,          1,315,2,2,1,        0,315,1,1,0,        1,225,0,0,0,
		1,45,2,2,0,          0,315,0,2,1,         1,135,0,0,1,         1,45,2,-2,1,        0,45,1,-1,0,        1,315,0,0,0,
		1,135,2,-2,0,        0,45,2,0,1,          1,225,0,0,1,         1,135,-2,-2,1,      0,315,-2,0,1,       1,45,0,0,0,
		1,225,-1,1,1,        0,45,1,1,1,          1,135,1,-1,0,        1,315,-2,0,0,       0,45,-1,-1,0,       1,45,0,-2,1,
		1,45,1,1,0,          0,315,-1,1,1,        1,135,-1,-1,1,       1,315,2,0,1,        0,315,1,-1,0,       1,225,0,-2,0
	};
	/// <summary>
	/// Holds up to two built rails found around a cell; GetTwoNeightboursForCity only returns it
	/// when both slots are filled.
	/// </summary>
	public class TwoNeighbors
	{
		public IRailForBuild rail1;
		public IRailForBuild rail2;
		public TwoNeighbors ()
		{

		}
		/// <summary>
		/// A null argument leaves an empty slot empty, so missed lookups are skipped and the first
		/// two real rails found win.
		/// </summary>
		public void AppendRail(IRailForBuild inRail)
		{
			if (rail1 == null) {
				rail1 = inRail;
			}
			else
				if (rail2 == null) {
					rail2 = inRail;
				}
		}
	}
	/// <summary>
	/// Looks at the four candidate cells of the orientation's settingsForAppend block, first among
	/// projects and then among built rails.
	/// </summary>
	public TwoNeighbors GetTwoNeightboursForCity(int ceilx, int ceilz, int rotation, bool isQuarter)
	{
		TwoNeighbors result = new TwoNeighbors ();
		// Any rotation not listed in the switches leaves this at 0, so the 45° quarter rows are
		// used.
		int setting_begin = 0;
		if(isQuarter)
		{
			switch (rotation) {
			case 45:
				setting_begin = 0;
				break;
			case 135:
				setting_begin = 20;
				break;
			case 225:
				setting_begin = 40;
				break;
			case 315:
				setting_begin = 60;
				break;
			}
		}
		else
		{
			switch (rotation) {
			case 45:
				setting_begin = 80;
				break;
			case 315:
				setting_begin = 100;
				break;
			}

		}

		RailProject tempRail;
		// If any of the four candidates is still a project, that project is cancelled and the
		// method returns null before looking at built rails.
		if(
			(settingsForAppend[setting_begin] == 1 
				? 
				railsProjectQuarter 
				: 
				railsProjectStraight
			).TryGetValue(settingsForAppend[setting_begin + 1]*1000 
				+ 
				(ceilx + settingsForAppend[setting_begin + 2])*10 
				+ 
				ceilz + settingsForAppend[setting_begin + 3], 
				out tempRail
			)
		)
		{
			tempRail.CancelBuildRail ();
			return null;
		}

		if(
			(settingsForAppend[setting_begin+5] == 1 
				? 
				railsProjectQuarter 
				: 
				railsProjectStraight
			).TryGetValue(settingsForAppend[setting_begin + 6]*1000 
				+ 
				(ceilx + settingsForAppend[setting_begin + 7])*10 
				+ 
				ceilz + settingsForAppend[setting_begin + 8], 
				out tempRail
			)
		)
		{
			tempRail.CancelBuildRail ();
			return null;
		}


		if(
			(settingsForAppend[setting_begin+10] == 1 
				? 
				railsProjectQuarter 
				: 
				railsProjectStraight
			).TryGetValue(settingsForAppend[setting_begin + 11]*1000 
				+ 
				(ceilx + settingsForAppend[setting_begin + 12])*10 
				+ 
				ceilz + settingsForAppend[setting_begin + 13], 
				out tempRail
			)
		)
		{
			tempRail.CancelBuildRail ();
			return null;
		}

		if(
			(settingsForAppend[setting_begin+15] == 1 
				? 
				railsProjectQuarter 
				: 
				railsProjectStraight
			).TryGetValue(settingsForAppend[setting_begin + 16]*1000 
				+ 
				(ceilx + settingsForAppend[setting_begin + 17])*10 
				+ 
				ceilz + settingsForAppend[setting_begin + 18], 
				out tempRail
			)
		)
		{
			tempRail.CancelBuildRail ();
			return null;
		}

		// TryGetValue sets rail to null on a miss, and AppendRail then ignores it.
		IRailForBuild rail;

		(settingsForAppend[setting_begin] == 1 
			? 
			railsQuarter 
			: 
			railsStraight
		)
		.TryGetValue(
			settingsForAppend[setting_begin+1]*1000 
			+ 
			(ceilx + settingsForAppend[setting_begin+2])*10 
			+ 
			(ceilz + settingsForAppend[setting_begin+3])
			, 
			out rail);
			result.AppendRail (rail);
		(settingsForAppend[setting_begin+5] == 1 
			? 
			railsQuarter 
			: 
			railsStraight
		)
		.TryGetValue(settingsForAppend[setting_begin+6]*1000 
			+ 
			(ceilx + settingsForAppend[setting_begin+7])*10 
			+ 
			ceilz + settingsForAppend[setting_begin+8]
			, 
			out rail);
			result.AppendRail (rail);
		(settingsForAppend[setting_begin+10] == 1 
			? 
			railsQuarter 
			: 
			railsStraight
		)
		.TryGetValue(settingsForAppend[setting_begin+11]*1000 
			+ 
			(ceilx + settingsForAppend[setting_begin+12])*10 
			+ 
			ceilz + settingsForAppend[setting_begin+13]
			, 
			out rail);
			result.AppendRail (rail);
		(settingsForAppend[setting_begin+15] == 1 
			? 
			railsQuarter 
			: 
			railsStraight
		)
		.TryGetValue(settingsForAppend[setting_begin+16]*1000 
			+ 
			(ceilx + settingsForAppend[setting_begin+17])*10 
			+ 
			ceilz + settingsForAppend[setting_begin+18]
			, 
			out rail);
			result.AppendRail (rail);
		// Fewer than two built neighbours gives null, even when one was found.
		if ((result.rail1 == null) || (result.rail2 == null)) 
		{
			return null;			
		}
		return result;
	}
		
	/// <summary>
	/// Returns false if the cell is taken, if both beg-side candidates are taken, or if both
	/// end-side candidates are taken; each candidate counts as taken when either a built rail or a
	/// project holds its key.
	/// </summary>
	public bool CheckAppendRail2(int ceilx, int ceilz, int rotation, bool isQuarter)
	{
		int setting_begin = 
			0;
		if(isQuarter)
		{
			// The same cell and rotation is taken in either the built or the project dictionary of
			// this kind.
			if(
				(railsQuarter.ContainsKey(rotation*1000+ceilx*10+ceilz))
				||
				(railsProjectQuarter.ContainsKey(rotation*1000+ceilx*10+ceilz))
			)
			{
				return false;
			}
			switch (rotation) {
			case 45:
				setting_begin = 0;
				break;
			case 135:
				setting_begin = 20;
				break;
			case 225:
				setting_begin = 40;
				break;
			case 315:
				setting_begin = 60;
				break;
			}
		}
		else
		{
			if(
				(railsStraight.ContainsKey(rotation*1000+ceilx*10+ceilz))
				||
				(railsProjectStraight.ContainsKey(rotation*1000+ceilx*10+ceilz))
			)
			{
				return false;
			}
			switch (rotation) {
			case 45:
				setting_begin = 80;
				break;
			case 315:
				setting_begin = 100;
				break;
			}

		}
		// Both beg-side positions are already in use, so the new piece would be a third rail
		// meeting there.
		if(
			(

				(settingsForAppend[setting_begin] == 1 ? 
					railsQuarter : 
					railsStraight).
						ContainsKey(settingsForAppend[setting_begin+1]
							*1000 
							+ 
							(ceilx + settingsForAppend[setting_begin+2])
							*10 
							+ 
							(ceilz + settingsForAppend[setting_begin+3]))
				||
					(
						settingsForAppend[setting_begin] == 1 
						? 
						railsProjectQuarter 
						: 
						railsProjectStraight
					).ContainsKey(
						settingsForAppend[setting_begin+1]
						* 1000 
						+ 
						(ceilx + settingsForAppend[setting_begin+2])
						* 10 
						+ 
						(ceilz + settingsForAppend[setting_begin+3])
					)
			)
			&&
			(

				(settingsForAppend[setting_begin+5] == 1 
					? 
					railsQuarter : 
					railsStraight).
						ContainsKey(settingsForAppend[setting_begin+6]
							*1000 
							+ 
							(ceilx + settingsForAppend[setting_begin+7])
							*10 
							+ 
							ceilz + settingsForAppend[setting_begin+8])
				||
					(
						settingsForAppend[setting_begin+5] == 1 
						? 
						railsProjectQuarter 
						: 
						railsProjectStraight
					).ContainsKey(
						settingsForAppend[setting_begin+6]
						* 1000 
						+ 
						(ceilx + settingsForAppend[setting_begin+7])
						* 10 
						+ 
						ceilz + settingsForAppend[setting_begin+8]
					)	
			)
		)
		{
			return false;
		}
		// Same test for the two end-side positions.
		if(
			(

				(settingsForAppend[setting_begin+10] == 1 ? 
					railsQuarter : 
					railsStraight).
						ContainsKey(settingsForAppend[setting_begin+11]
							*1000 
							+ 
							(ceilx + settingsForAppend[setting_begin+12])
							*10 
							+ 
							ceilz + settingsForAppend[setting_begin+13])
				||
					(
						settingsForAppend[setting_begin+10] == 1 
						? 
						railsProjectQuarter 
						: 
						railsProjectStraight
					).ContainsKey(
						settingsForAppend[setting_begin+11]
						* 1000 
						+ 
						(ceilx + settingsForAppend[setting_begin+12])
						* 10 
						+ 
						ceilz + settingsForAppend[setting_begin+13]
					)
			)
			&&
			(

				(settingsForAppend[setting_begin+15] == 1 
					? 
					railsQuarter : 
					railsStraight).
						ContainsKey(settingsForAppend[setting_begin+16]
							*1000 
							+ 
							(ceilx + settingsForAppend[setting_begin+17])
							*10 
							+ 
							ceilz + settingsForAppend[setting_begin+18])
				||
					(
						settingsForAppend[setting_begin+15] == 1 
						? 
						railsProjectQuarter 
						: 
						railsProjectStraight
					).ContainsKey(
						settingsForAppend[setting_begin+16]
						* 1000 
						+ 
						(ceilx + settingsForAppend[setting_begin+17])
						* 10 
						+ 
						ceilz + settingsForAppend[setting_begin+18]
					)	
			)
		)
		{
			return false;
		}
		// The external rule can only refuse; it is asked only after all grid checks pass.
		if(additionalCheckRailsBuild != null)
		{
			if(additionalCheckRailsBuild.CanRailBuild (ceilx, ceilz, rotation, isQuarter) == false)
			{
				return false;
			}
		}

		return true;
	}
	/// <summary>
	/// For each side it tries the first candidate row, then the second, and takes the type from the
	/// matching row.
	/// </summary>
	public bool GetNeighbours(int ceilx, int ceilz, int rotation, bool isQuarter, ref IRailForBuild neighbourBeg, ref int neighbourBegType,
		ref IRailForBuild neighbourEnd, ref int neighbourEndType){
		int setting_begin = 0;
		if(isQuarter)
		{
			switch (rotation) {
			case 45:
				setting_begin = 0;
				break;
			case 135:
				setting_begin = 20;
				break;
			case 225:
				setting_begin = 40;
				break;
			case 315:
				setting_begin = 60;
				break;
				
			}
		}
		else
		{
			switch (rotation) {
			case 45:
				setting_begin = 80;
				break;
			case 315:
				setting_begin = 100;
				break;
				
			}

		}
		// The out arguments are overwritten even on a miss, so a side with no neighbour comes back
		// null while its type keeps whatever the caller passed in.
		if
		(
			
			(settingsForAppend[setting_begin] == 1 
				? 
				railsQuarter : 
				railsStraight
			)
			.TryGetValue
			(
				settingsForAppend[setting_begin+1]*1000 
				+ 
				(ceilx + settingsForAppend[setting_begin+2])*10 
				+ 
				(ceilz + settingsForAppend[setting_begin+3]), 
				out neighbourBeg
			)
		)
		{
			neighbourBegType = settingsForAppend[setting_begin+4];
		} 
		else
			if
			(
				(settingsForAppend[setting_begin+5] == 1 
					? 
					railsQuarter : 
					railsStraight
				)
				.TryGetValue
				(
					settingsForAppend[setting_begin+6]*1000 
					+ 
					(ceilx + settingsForAppend[setting_begin+7])*10 
					+ 
					ceilz + settingsForAppend[setting_begin+8], 
					out neighbourBeg
				)
			)
			{
				neighbourBegType = settingsForAppend[setting_begin+9];
			}
		if
		(
			(settingsForAppend[setting_begin+10] == 1 
				? 
				railsQuarter : 
				railsStraight
			)
			.TryGetValue
			(
				settingsForAppend[setting_begin+11]*1000 
				+ 
				(ceilx + settingsForAppend[setting_begin+12])*10 
				+ 
				ceilz + settingsForAppend[setting_begin+13], 
				out neighbourEnd
			)
		)
		{
			neighbourEndType = settingsForAppend[setting_begin+14];	
		}
		else							
			if
			(
				(settingsForAppend[setting_begin+15] == 1 
					? 
					railsQuarter : 
					railsStraight
				)
				.TryGetValue
				(
					settingsForAppend[setting_begin+16]*1000 
					+ 
					(ceilx + settingsForAppend[setting_begin+17])*10 
					+ 
					ceilz + settingsForAppend[setting_begin+18], 
					out neighbourEnd)
				)
			{
				neighbourEndType=settingsForAppend[setting_begin+19];
			}

		// Always returns true; callers learn what was found only from the ref values.
		return true;
	}
	/// <summary>
	/// Dictionary.Add throws ArgumentException if a project with the same key exists.
	/// </summary>
	public void AppendRailProject(RailProject inNewRail,  int ceilx, int ceilz, int rotation, bool isQuarter)
	{
		if(isQuarter)
		{
			railsProjectQuarter.Add ( rotation * 1000 + ceilx * 10 + ceilz, inNewRail);
		}
		else
		{
			railsProjectStraight.Add ( rotation * 1000 + ceilx * 10 + ceilz, inNewRail);
		}
		railsProjectAll.Add (inNewRail);
		if(railDragNotification != null)
		{
			// The rail is passed by ref after being stored, so a replacement assigned by the
			// callee changes only the local variable, not the stored entries.
			railDragNotification.OnRailFinishDragProject(ceilx,ceilz,rotation,isQuarter,ref inNewRail);
		}
	}
	/// <summary>
	/// Stores the piece, then links it using the settings table rather than the settingsForAppend
	/// block offsets used elsewhere; always returns true.
	/// </summary>
	public bool AppendRail(IRailForBuild inNewRail,  int ceilx, int ceilz, int rotation, bool isQuarter, ref IRailForBuild neighbourBeg, ref int neighbourBegType,
		ref IRailForBuild neighbourEnd, ref int neighbourEndType)
	{
		IRailForBuild neighbour;
		int setting_begin = 0;
		if(isQuarter)
		{
			// Dictionary.Add throws ArgumentException if a built rail already holds this key;
			// CheckAppendRail2 rejects that case beforehand.
			railsQuarter.Add ( rotation * 1000 + ceilx * 10 + ceilz, inNewRail);
			switch (rotation) {
			case 45:
				setting_begin = 0;
				break;
			case 135:
				setting_begin = 30;
				break;
			case 225:
				setting_begin = 60;
				break;
			case 315:
				setting_begin = 90;
				break;
				
			}
		}
		else
		{
			railsStraight.Add ( rotation * 1000 + ceilx * 10 + ceilz, inNewRail);
			switch (rotation) {
			case 45:
				setting_begin = 120;
				break;
			case 315:
				setting_begin = 150;
				break;
				
			}

		}
		// The interface value must be a Rail, or the cast throws InvalidCastException.
		Rail newRail = (Rail)inNewRail;
		// When the touching side of a neighbour already has a second branch (beg2 or end2 set),
		// the new rail takes over that side's three references and DestroyBreak is called for its
		// beg (0) or end (1).
		if((neighbourBeg != null)&&(neighbourBegType==0))
		{
			Rail begRail = (Rail)neighbourBeg;
			if(begRail.beg2!=null)
			{
				newRail.beg = begRail.beg;
				newRail.beg1 = begRail.beg1;
				newRail.beg2 = begRail.beg2;
				newRail.DestroyBreak(0);
			}
		}
		if((neighbourBeg != null)&&(neighbourBegType==1))
		{
			Rail begRail = (Rail)neighbourBeg;
			if(begRail.end2!=null)
			{
				newRail.beg = begRail.end;
				newRail.beg1 = begRail.end1;
				newRail.beg2 = begRail.end2;
				newRail.DestroyBreak(0);
			}
		}
		if((neighbourEnd != null)&&(neighbourEndType==0))
		{
			Rail endRail = (Rail)neighbourEnd;
			if(endRail.beg2!=null)
			{
				newRail.end = endRail.beg;
				newRail.end1 = endRail.beg1;
				newRail.end2 = endRail.beg2;
				newRail.DestroyBreak(1);
			}

		}
		if((neighbourEnd != null)&&(neighbourEndType==1))
		{
			Rail endRail = (Rail)neighbourEnd;
			if(endRail.end2!=null)
			{
				newRail.end = endRail.end;
				newRail.end1 = endRail.end1;
				newRail.end2 = endRail.end2;
				newRail.DestroyBreak(1);
			}
		}

		// Walks the six rows of this orientation, stepping five ints per row.
		int ind = 0;
		int sett = setting_begin;
		while (ind < 6) {
			if ((settings [sett] == 1 ? railsQuarter : railsStraight).
				TryGetValue (settings[sett+1]*1000 + (ceilx + settings[sett+2])*10 + (ceilz + settings[sett+3]), out neighbour)) 
			{
				if(settings [sett + 4]==0)
				{
					neighbour.AppendBegRail (inNewRail);
				}
				else
				{
					neighbour.AppendEndRail (inNewRail);
				}
				// Rows 0-2 attach the neighbour to the new rail's beg, rows 3-5 to its end.
				if(ind<3)
				{
				inNewRail.AppendBegRail(neighbour);
				}
				else
				{
					inNewRail.AppendEndRail(neighbour);
				}
				// Both rails resync after every link, since each link can change their switch
				// state.
				newRail.SyncSwitcher ();
				((Rail)neighbour).SyncSwitcher ();
			}
			ind++;
			sett += 5;
		}

		// Must run after the links, because the signal check counts the rails now registered at
		// each endpoint.
		AppendOrRemoveSvetofor(newRail);
		return true;			
	}
		
	/// <summary>
	/// Pairs of (dx,dz) giving a rail's two endpoints relative to its cell;
	/// AppendOrRemoveSvetofor(Rail) reads four values from its start index.
	/// </summary>
	private static int[] beg_end_point_coordinates = 
	{
		-1,-1, -1,1, 1,1, 1,-1, -1,-1, 0,0, -1,-1, 0,0, 1,-1
	};
	/// <summary>
	/// Rows of five: table flag, rotation, dx, dz, side. The first eight rows are looked up among
	/// quarters and the last four among straights by position in the loop, not by the flag column.
	/// </summary>
	private static int[] point_coordinates =
	{
		1,				45,				1,1,			0,			
		1,				225,			-1,1,			1,
		1,				135,			1,-1,			0,
		1,				315,			1,1,			1,
		1,				225,			-1,-1,			0,
		1,				45,				1,-1,			1,
		1,				315,			-1,1,			0,
		1,				135,			-1,-1,			1,
		0,				45,				1,1,			1,
		0,				315,			0,0,			0,
		0,				45,				0,0,			0,
		0,				315,			-1,1,			1
	};

	/// <summary>
	/// Appends only rails whose cl is unknown, quarters first and then straights, each in ascending
	/// key order.
	/// </summary>
	public void GetListRails(ref List<LevelSerializer.RailInfo> railInfo)
	{
		foreach (var tempRail in railsQuarter) 
		{
			Rail rail = (Rail)tempRail.Value;
			if (rail.cl == LocomotiveScript.ColorOfTrain.unknown) 
			{
				railInfo.Add (new LevelSerializer.RailInfo (rail.mceilx, rail.mceilz, (int)rail.rotateAngle, true));
			}
		}
		foreach (var tempRail in railsStraight) 
		{
			Rail rail = (Rail)tempRail.Value;
			if (rail.cl == LocomotiveScript.ColorOfTrain.unknown) 
			{
				railInfo.Add (new LevelSerializer.RailInfo (rail.mceilx, rail.mceilz, (int)rail.rotateAngle, false));
			}
		}

	}
	/// <summary>
	/// isSwitched above zero counts as active; 1 is stored as the beg switch and any other positive
	/// value as the end one.
	/// </summary>
	public void GetListActiveSwitch(ref List<LevelSerializer.ActiveSwitchInfo> activeSwitchInfo)
	{
		int isSw;
		foreach(var go in GameObject.FindGameObjectsWithTag("Switch"))
		{
			isSw = go.GetComponent<ISwitch>().isSwitched ();
			if (isSw > 0) 
			{
				Rail parentRail = go.transform.parent.GetComponent<Rail>();
				// The index is rebuilt from the parent rail, so SetActiveSwitch can find it again
				// with the same key scheme.
				activeSwitchInfo.Add (
					new LevelSerializer.ActiveSwitchInfo() 
					{
						iIndex	= (int)parentRail.rotateAngle*1000+parentRail.mceilx*10+parentRail.mceilz,
						bQuarter= parentRail.b_isQuarter,
						bBeg	= (isSw == 1)
					}
				);
			}
		}

	}
	/// <summary>
	/// Rails not found under the stored key are skipped silently.
	/// </summary>
	public void SetActiveSwitch (LevelSerializer.ActiveSwitchInfo activeSwitchInfo)
	{
		IRailForBuild obj;
		bool found;
		if(activeSwitchInfo.bQuarter)
		{
			found = railsQuarter.TryGetValue(activeSwitchInfo.iIndex, out obj);
		}
		else
		{
			found = railsStraight.TryGetValue(activeSwitchInfo.iIndex, out obj);
		}

		if (found) 
		{
			var objSwitch = ((Rail)obj).transform.Find (activeSwitchInfo.bBeg ? "loftBeg" : "loftEnd").GetComponent<ISwitch> ();
			// Clicks only an unswitched switch, so loading the same entry twice does not toggle it
			// back.
			if (objSwitch.isSwitched () == 0) 
			{
				objSwitch.ClickSwitch ();
			}
		}
	}
	/// <summary>
	/// Removes only the built-dictionary entry; the key is rebuilt from the rail's stored angle and
	/// cell, which must match those used in AppendRail.
	/// </summary>
	public void RemoveRail(Rail rail)
	{
		if (rail.b_isQuarter) {
			railsQuarter.Remove (
				(int)rail.rotateAngle * 1000 + rail.mceilx * 10 + rail.mceilz
			);
		} else {
			railsStraight.Remove (
				(int)rail.rotateAngle * 1000 + rail.mceilx * 10 + rail.mceilz
			);
		}
	}
	/// <summary>
	/// Collects every registered rail whose end lies on point (x,z), then adds signals to both when
	/// exactly two rail ends meet there and removes them from all found ones otherwise.
	/// </summary>
	private void AppendOrRemoveSvetofor (int x, int z)
	{
		List<Rail_and_side> list = new List<Rail_and_side> ();
		IRailForBuild tempRail;
		int number = 0;
		int paraInList = 
			0;
		// Rows 0-7 of point_coordinates are quarter positions; the next loop continues the same
		// counters through rows 8-11 for straights.
		while (number < 8) {
			if (railsQuarter.TryGetValue
				(point_coordinates [paraInList+1] * 1000 
					+ 
					(x + point_coordinates [paraInList + 2]) * 10 
			+ 
			z + point_coordinates [paraInList + 3],
					out tempRail)) {
				list.Add (new Rail_and_side (){ rl = (Rail)tempRail, isBeg = point_coordinates [paraInList + 4]});				
			}
			number++;
			paraInList += 5;
		}
		while (number < 12) {
			if (railsStraight.TryGetValue
				(point_coordinates [paraInList+1] * 1000 + (x + point_coordinates [paraInList + 2]) * 10 + z + point_coordinates [paraInList + 3],
					out tempRail)) {
				list.Add (new Rail_and_side (){ rl = (Rail)tempRail, isBeg = point_coordinates [paraInList + 4]});				
			}
			number++;
			paraInList += 5;
		}
		// A single rail end or three or more ends at the point all take the remove branch.
		if (list.Count == 2) {
			foreach (var temp in list) {
				if (temp.isBeg == 0) 
				{
					temp.rl.AppendSvetoforBeg ();
				} else {
					temp.rl.AppendSvetoforEnd ();
				}
			}

		} else {
			foreach (var temp in list) {
				if (temp.isBeg == 0) {
					temp.rl.RemoveSvetoforBeg ();
				} else {
					temp.rl.RemoveSvetoforEnd ();
				}
			}
		}

	}
	/// <summary>
	/// Quarters index by angle: 225/45 - 1 = 4, giving endpoints (+1,+1) and (+1,-1) from the cell.
	/// Straights use 10 at 45° and 14 otherwise.
	/// </summary>
	public void AppendOrRemoveSvetofor(Rail rl){
		int setting_begin;
		if (rl.b_isQuarter) {
			setting_begin = (int)rl.rotateAngle / 45 - 1;
		} else {
			setting_begin = rl.rotateAngle == 45f ? 10 : 14;
		}
		AppendOrRemoveSvetofor (rl.mceilx + beg_end_point_coordinates [setting_begin],
			rl.mceilz + beg_end_point_coordinates [setting_begin + 1]);
		AppendOrRemoveSvetofor (rl.mceilx + beg_end_point_coordinates [setting_begin + 2],
			rl.mceilz + beg_end_point_coordinates [setting_begin + 3]);
	}
		
}
