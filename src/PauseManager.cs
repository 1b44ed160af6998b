/*
 * Toggles a pause panel on each Escape press, freezing play at timeScale 0 and resuming at 1. It
 * also exits the application.
 */
using UnityEngine;

public class PauseManager : MonoBehaviour {
	public GameObject pausePanel;
	private bool bEscPressed;

	void Start() {

	}

	public void ButtonResume() {
		pausePanel.SetActive(false);
		Time.timeScale = 1;
	}

	void Update() {
		if (Input.GetKey(KeyCode.Escape)) {
			if (!bEscPressed) {
				if (pausePanel.activeSelf) {
					ButtonResume();
				} else {
					pausePanel.SetActive(true);
					Time.timeScale = 0;
				}
				bEscPressed = true;
			}
		} else
			bEscPressed = false;
	}

	public void ButtonExit() {
		Application.Quit();
	}
}
