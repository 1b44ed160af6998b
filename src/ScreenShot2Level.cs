/*
 * Builds a fixed starting layout when the scene has no save: six cities, a set of rails at given
 * cells and rotations, a start year and a goal. In both cases it then refreshes the goal and year
 * display. IsOnstation checks a cell and type against a fixed table.
 */
using UnityEngine;
using DG.Tweening;

public class ScreenShot2Level : MonoBehaviour {
	private startup st;

	// Use this for initialization
	void Start () {
		st =  gameObject.GetComponent<startup> ();
		if (!st.bHasSave) {


			st.AppendNewCity (false, true, 225, 8, 1);

			st.AppendNewCity (true, false, 45, 11, 8);
			st.AppendNewCity (true, true, 225, 0, 7);
			st.AppendNewCity (true, false, 45, 7, 8);
			st.AppendNewCity (false, false, 315, 4, 1);
			st.AppendNewCity (false, false, 45, 12, 1);

			st.AppendRail (11, 2, 225, true);
			st.AppendRail (10, 3, 135, true);
			st.AppendRail (10, 3, 45, true);


			st.AppendRail (11, 4, 315, false);
			st.AppendRail (11, 6, 45, true);


			st.AppendRail (10, 5, 315, false); 


			st.AppendRail (7, 6, 45, true);
			st.AppendRail (6, 5, 315, false);
			st.AppendRail (7, 4, 315, false);
			st.AppendRail (8, 3, 315, false);

			st.AppendRail (5, 2, 45, true);
			st.AppendRail (5, 4, 45, false);
			st.AppendRail (6, 3, 135, true);
		
			st.AppendRail (2, 5, 45, true);
			st.AppendRail (2, 5, 315, true);
			st.AppendRail (6, 7, 45, false);
			

			st.AppendRail (5, 6, 45, false);
			st.AppendRail (4, 5, 45, false);
			st.AppendRail (3, 2, 315, false);
			st.AppendRail (2, 3, 315, false);
			st.AppendRail (1, 4, 315, false);

			st.AppendRail (9, 8, 315, true);

			st.AppendRail (7, 6, 135, true);
		GameMoney.GetInstance ().SetInitYear (1800);
		GameMoney.GetInstance ().SetGoal (-1, -1, 2020, 0, 2021);


	
		}
		st.UpdateGoalAndYearView ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	static int[] mass = new int[]{1181,1272,1163,1070,781,872,763,670,181,272,163,70,1121,1212,1103,1010,921,1012,903,810,521,612,503,410};
	/// <summary>
	/// Packs the cell and type into one number as x*100 + z*10 + type and scans the table for a
	/// match; for example, x=3, z=4, type 2 gives 342. Keys stay distinct only while z and type are
	/// single digits.
	/// </summary>
	public static bool IsOnstation(int iCeilx, int iCeilz, int iType)
	{
		int num = iCeilx * 100 + iCeilz * 10 + iType;

		foreach (int n in mass)
			if (n == num) return true;

		return false;
	}
}
