/*
 * Passes mouse-down on this object to the LevelTutorial set by InitByTutorial, which must run
 * before any click.
 */
using UnityEngine;

public class TutorialClickChecker: MonoBehaviour
{
	LevelTutorial levelTutorial;

	// Use this for initialization
	void Start ()
	{
		enabled = false;
	}

	public void InitByTutorial(LevelTutorial lt)
	{
		levelTutorial = lt;
	}

	void OnMouseDown()
	{
		levelTutorial.OnClickObjSwitcher(this.gameObject);
	}
}
