/*
 * Runs the in-level UI and flow. On Start it places the camera from the screen aspect ratio and
 * schedules a rate prompt and periodic ad checks. Escape presses and buttons open pause,
 * next-level, game-over and restart panels, and Time.timeScale 0 freezes play. Leaving the level
 * sets toQuestScene, starts a ScreenFader fade, and OnStopFaderDark clears the shared train, city
 * and rail lists before loading a scene. Two ad-funded bonuses, double speed and extra trains,
 * keep their counters in GameMoney, and currentTimeScale is restored after each ad.
 */
using Lean.Localization;
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class MainCameraScript : MonoBehaviour, IScreenFaderCallback {
	public GameObject pausePanel;
	public GameObject restartLevelPanel;
	public GameObject nextLevelPanel;
	public Text nextLevelText;
	public GameObject gameoverPanel;
	ScreenFader screenFader;

	public GameObject tutorialPanel;
	public RailDestroyer railDestroyer;
	private bool bEscPressed;
	public GameObject AdImage1;
	public GameObject AdImage2;

	bool firstTimeNextLevel;
	bool toQuestScene;

	public ButtonBonus btnIncreaseSpeed;
	public float currentTimeScale = 1.0f;

	bool bAvertisingIsAvailable;

	public startup startupComponent;
	public ButtonBonus btnCallTrain;

	void Start() {
		screenFader = GameObject.Find("Canvas").transform.Find("FaderPanel").GetComponent<ScreenFader>();
		screenFader.Init(this);

		float aspect = (float)Screen.width / Screen.height;
		// Aspect-ratio band limits, checked in ascending order. For example, 1920x1080 gives about
		// 1.778, which falls between crossP2 and crossP3, so cameraIndex is 4.
		const float crossP1 = 1.46699f, crossP2 = 1.6888889f, crossP3 = 1.8888888f, crossP4 = 2.08f;
		int cameraIndex;
		if (aspect < crossP1) {
			cameraIndex = 0;
			GameObject.Find("Light").transform.Rotate(2, 0, 0);
		} else if (aspect < crossP2) {
			cameraIndex = 2;
		} else if (aspect < crossP3) {
			cameraIndex = 4;
		} else if (aspect < crossP4) {
			GameObject.Find("Canvas").GetComponent<CanvasScaler>().matchWidthOrHeight = 0.5f;
			cameraIndex = 6;
		} else {
			GameObject.Find("Canvas").GetComponent<CanvasScaler>().matchWidthOrHeight = 0.5f;
			cameraIndex = 8;
		}
		// Dividing by aspect keeps the visible width roughly constant. At 1.778 the size is 62.2 /
		// 1.778, about 35.0.
		GetComponent<Camera>().orthographicSize = ((aspect < 1.971f)? 62.2f: 61.25f) / aspect;
		GetComponent<Transform>().SetPositionAndRotation(
				new Vector3(camera_settings[cameraIndex], 50, 50),
				Quaternion.Euler(camera_settings[cameraIndex + 1], 90, 0));

		// The bonus buttons and the 30-second ad polling are set up only after the first level.
		if (GameMoney.GetInstance().level > 1) {
			SetTextIncreaseSpeed();
			SetTextCallTrain();
			bAvertisingIsAvailable = AdManager.IsReady();
			InvokeRepeating("PeriodicCheckAdvertisingAvailable", 30.0f, 30.0f);
		}

		if (PlayerPrefs.GetInt("Rate2", 0) == 0) {
			// The prompt delay is Rate2Time (default 7200) minus the seconds since startup plus
			// GamePause.timeForRate, with 10 seconds as the minimum. For example, 7200 - 100 + 0
			// waits 7100 seconds.
			if (PlayerPrefs.GetInt("Rate2Time", 7200) - (int)Time.time + GamePause.timeForRate < 10) {
				Invoke("ShowRatePanel", 10.0f);
			} else {
				Invoke("ShowRatePanel", PlayerPrefs.GetInt("Rate2Time", 7200) - (int)Time.time + GamePause.timeForRate);
			}
		}
	}

	/// <summary>
	/// Pairs of camera X position and X-axis tilt, one pair per aspect band. cameraIndex always
	/// points at the first value of a pair.
	/// </summary>
	static float[] camera_settings = {
		   3.8f, 28.5f, -22.0f,
		  22.3f, -38.0f,  20.5f,
		 -58.0f, 17.8f, -72.0f, 16.5f };

	public void ButtonExit() {
		Application.Quit();
	}

	public void ButtonResume() {
		pausePanel.SetActive(false);
		if (!tutorialPanel.activeSelf) {
			// Resuming restores currentTimeScale rather than 1, so double speed survives a pause.
			// An open tutorial keeps time frozen.
			Time.timeScale = currentTimeScale;
		}
	}

	public void ShowRatePanel() {
		RatePanel ratePanel = (Instantiate(Resources.Load("PanelRate"), GameObject.Find("Canvas").transform) as GameObject).GetComponent<RatePanel>();
		ratePanel.Init(this);
		// Play stays frozen until OnAppRatting restores the time scale.
		Time.timeScale = 0;
	}

	public void OnAppRatting() {
		PlayerPrefs.SetInt("Rate2", 1);
		Time.timeScale = currentTimeScale;
		Application.OpenURL("market://details?id=com.example.railroad");

	}

	void Update() {
		// GetKey stays true on every frame the key is held, so bEscPressed makes each press act
		// only once. Open panels are handled in this priority order.
		if (Input.GetKey(KeyCode.Escape)) {
			if (!bEscPressed) {
				if (pausePanel.activeSelf) {
					ButtonResume();
				} else if (nextLevelPanel.activeSelf) {
					ButtonNextLevel();
				} else if (gameoverPanel.activeSelf) {
					ButtonRestartGameover();
				} else if (restartLevelPanel.activeSelf) {
					restartLevelPanel.SetActive(false);
				} else {
					// If railDestroyer handles Escape and returns true, the pause panel is not
					// opened.
					if (!railDestroyer.PressEsc()) {
						bool adReady = AdManager.IsReady();
						AdImage1.SetActive(adReady);
						AdImage2.SetActive(adReady);
						pausePanel.SetActive(true);
						Time.timeScale = 0;
					}
				}
				bEscPressed = true;
			}
		} else
			bEscPressed = false;
	}

	void ProcessRestartLevel(bool bImmidiate) {
		// Disabling the button stops repeated clicks from starting a second restart during the
		// fade.
		GameObject.Find("ButtonConfirmRestart").GetComponent<Button>().interactable = false;

		AnalyticsEvent.LevelSkip(GameMoney.GetInstance().level);

		GameMoney.GetInstance().RestoreMoneyOnBegLevelAndSaveFile();
		GameMoney.GetInstance().ResetGoal();
		LevelSerializer.RemoveLevelSave();

		toQuestScene = false;

		// After a finished ad the screen is already dark, so the immediate path skips the fade
		// animation.
		if (bImmidiate) {
			screenFader.SimplyCallCallbackDark();
		} else {
			screenFader.ToDark();
		}
	}

	/// <summary>
	/// Only a finished ad restarts the level. Skipped or failed ads refresh the ad icons and
	/// lighten the screen so the player stays in the level.
	/// </summary>
	void HandleAdsOnRestartLevel(ShowResult result) {
		switch (result) {
			case ShowResult.Finished: {
					AnalyticsEvent.AdComplete(true, AdvertisingNetwork.UnityAds, "RestartLevel");
					ProcessRestartLevel(true);
					break;
				}
			case ShowResult.Skipped: {
					AnalyticsEvent.AdSkip(true, AdvertisingNetwork.UnityAds, "RestartLevel");
					bool adReady = AdManager.IsReady();
					AdImage1.SetActive(adReady);
					AdImage2.SetActive(adReady);
					screenFader.SimplyLight();
					break;
				}
			case ShowResult.Failed: {
					bool adReady = AdManager.IsReady();
					AdImage1.SetActive(adReady);
					AdImage2.SetActive(adReady);
					screenFader.SimplyLight();
					break;
				}
		}

	}

	public void ButtonRestartLevel() {
		// While AdImage2 is visible, an ad must be shown before the restart.
		if (AdImage2.activeSelf) {
			screenFader.SimplyDark();
			ShowOptions opts = new ShowOptions { resultCallback = HandleAdsOnRestartLevel };
			AdManager.Show(opts);
		} else {
			ProcessRestartLevel(false);
		}
	}

	public void ButtonNextLevel() {
		GameObject.Find("ButtonNextLevel").GetComponent<Button>().interactable = false;
		LevelSerializer.RemoveLevelSave();

		// toQuestScene keeps whatever ToNextLevel set, so this fade decides which scene loads.
		QuestManager.s_bShowTextDialog = true;
		screenFader.ToDark();
	}

	public void ButtonRestartGameover() {
		GameObject.Find("ButtonRestartGameover").GetComponent<Button>().interactable = false;
		GameMoney.GetInstance().RestoreMoneyOnBegLevelAndSaveFile();
		// After money is restored to its level-start amount, it is raised to at least 100 and
		// saved as the new starting amount.
		if (GameMoney.GetInstance().GetMoney() < 100) {
			GameMoney.GetInstance().SetInitMoney(100);
			GameMoney.GetInstance().SaveMoneyOnBegLevelAndSaveFile();
		}
		LevelSerializer.RemoveLevelSave();

		toQuestScene = false;

		screenFader.ToDark();
	}

	public void ToNextLevel(bool in_toQuestScene) {

		// ResetGoal runs on every call. The rest runs only once per scene instance, because
		// firstTimeNextLevel is never cleared.
		GameMoney.GetInstance().ResetGoal();

		if (firstTimeNextLevel) {
			return;
		}
		firstTimeNextLevel = true;

		toQuestScene = in_toQuestScene;
		GameMoney.GetInstance().SendAnalitycLevelComplete();

		string congratInitText;
		if (GameMoney.GetInstance().level < GameMoney.level_known_static) {
			// The text key is built from the finished level and falls back to the default text.
			// For example, level 3 reads "Level3.finish", "{}" becomes "3", and then level becomes
			// 4.
			congratInitText = LeanLocalization.GetTranslationText("Level" + GameMoney.GetInstance().level + ".finish");
			if (congratInitText == null)
				congratInitText = LeanLocalization.GetTranslationText("LevelDefault.finish");
			congratInitText = congratInitText.Replace("{}", GameMoney.GetInstance().level.ToString());

			GameMoney.GetInstance().level++;
			AnalyticsEvent.LevelStart(GameMoney.GetInstance().level);
		} else {
			// At or beyond level_known_static the level number is not increased.
			congratInitText = LeanLocalization.GetTranslationText("LevelMaxLevel.finish");
		}
		GameMoney.GetInstance().SaveMoneyOnBegLevelAndSaveFile();
		LevelSerializer.RemoveLevelSave();



		nextLevelText.text = congratInitText;
		nextLevelPanel.SetActive(true);
		Time.timeScale = 0;
	}

	/// <summary>
	/// Wipes all saved progress and loads the quest scene directly, without the fader.
	/// </summary>
	public void restartGame() {
		nextLevelPanel.SetActive(true);
		GameMoney.GetInstance().InitDefault();
		GameMoney.SaveFile();
		QuestTrainInfo.InitDefault();
		Time.timeScale = 1;
		startup.ClearBisyTrains();
		ListOfTrains.Clear();
		ListOfCities.Clear();
		ListOfRails.Clear();
		QuestManager.s_bShowTextDialog = true;
		SceneManager.LoadScene("SceneQuest");
	}

	public void appendMoney() {
		// Adds 100 and saves the file at once.
		GameMoney.GetInstance().IncrementMoney(100);
		GameMoney.SaveFile();
	}

	public void ToGameOver() {
		GameMoney.GetInstance().ResetGoal();
		LevelSerializer.RemoveLevelSave();

		gameoverPanel.SetActive(true);
		Time.timeScale = 0;
	}

	public void ToAngar() {
		Time.timeScale = 0;

		toQuestScene = true;
		// Unlike the other exits, this one saves the level state instead of removing it, so the
		// level can be resumed later.
		LevelSerializer.Serialize(startupComponent);
		GameMoney.SaveFile();
		QuestManager.s_bShowTextDialog = false;
		screenFader.ToDark();
	}

	public void ToSettings() {
		bool adReady = AdManager.IsReady();
		AdImage1.SetActive(adReady);
		AdImage2.SetActive(adReady);
		pausePanel.SetActive(true);
		Time.timeScale = 0;
	}

	public void OnStopFaderLight() {

	}

	public void OnStopFaderDark() {
		// The static lists outlive the scene, so they are emptied before loading. Time.timeScale
		// is global and would otherwise stay frozen.
		startup.ClearBisyTrains();
		ListOfTrains.Clear();
		ListOfCities.Clear();
		ListOfRails.Clear();

		Time.timeScale = 1;
		SceneManager.LoadScene(toQuestScene ? "SceneQuest" : "scene2");
	}

	/// <summary>
	/// Button states are refreshed only when ad readiness has changed since the last check.
	/// </summary>
	void PeriodicCheckAdvertisingAvailable() {
		if (bAvertisingIsAvailable != AdManager.IsReady()) {
			SetTextIncreaseSpeed();
			SetTextCallTrain();

			bAvertisingIsAvailable = AdManager.IsReady();
		}
	}

	public void AddBonus() {
		// Grants the same amounts that the ad rewards give.
		GameMoney.GetInstance().countAdditionalTrains = 10;
		GameMoney.GetInstance().secondsIncreasedSpeed = 150;
		SetTextIncreaseSpeed();
		SetTextCallTrain();
		GameMoney.SaveFile();
	}
	void SetTextIncreaseSpeed() {
		// With no seconds left, the button shows no count and stays enabled only while an ad can
		// be shown.
		if (GameMoney.GetInstance().secondsIncreasedSpeed <= 0) {
			btnIncreaseSpeed.SetText(string.Empty);
			if (AdManager.IsReady()) {
				btnIncreaseSpeed.SetEnabled(true);
				btnIncreaseSpeed.ClickToAddBonus(true);
			} else {
				btnIncreaseSpeed.SetEnabled(false);
			}
		} else {
			btnIncreaseSpeed.SetText(":" + GameMoney.GetInstance().secondsIncreasedSpeed);
		}
	}

	void SetTextCallTrain() {
		if (GameMoney.GetInstance().countAdditionalTrains <= 0) {
			btnCallTrain.SetText(string.Empty);
			if (AdManager.IsReady()) {
				btnCallTrain.SetEnabled(true);
				btnCallTrain.ClickToAddBonus(true);
			} else {
				btnCallTrain.SetEnabled(false);
			}
		} else {
			btnCallTrain.SetText("x" + GameMoney.GetInstance().countAdditionalTrains);
		}
	}

	/// <summary>
	/// Invoke uses scaled time, so at scale 2 each 2-second tick takes about one real second, and
	/// 150 seconds of bonus lasts about 150 real seconds. At zero the counter is saved and normal
	/// speed returns.
	/// </summary>
	public void TickIncreaseSpeed() {
		GameMoney.GetInstance().secondsIncreasedSpeed--;
		if (GameMoney.GetInstance().secondsIncreasedSpeed <= 0) {
			GameMoney.GetInstance().secondsIncreasedSpeed = 0;
			GameMoney.SaveFile();
			currentTimeScale = 1.0f;
			Time.timeScale = currentTimeScale;
		} else {
			Invoke("TickIncreaseSpeed", 2.0f);
		}
		SetTextIncreaseSpeed();
	}

	void HandleShowResultIncreaseSpeed(ShowResult result) {
		switch (result) {
			case ShowResult.Finished: {
					AnalyticsEvent.AdComplete(true, AdvertisingNetwork.UnityAds, "IncreaseSpeed");
					GameMoney.GetInstance().secondsIncreasedSpeed = 150;
					GameMoney.SaveFile();
					SetTextIncreaseSpeed();
					break;
				}
			case ShowResult.Skipped: {
					AnalyticsEvent.AdSkip(true, AdvertisingNetwork.UnityAds, "IncreaseSpeed");
					break;
				}
			case ShowResult.Failed: {
					break;
				}
		}
		// Ads start with time frozen. The scale saved before the ad is restored, and 1 is used if
		// that saved scale was 0.
		Time.timeScale = currentTimeScale > 0 ? currentTimeScale : 1.0f;
		currentTimeScale = Time.timeScale;
	}

	void HandleShowResultCallTrain(ShowResult result) {
		switch (result) {
			case ShowResult.Finished: {
					AnalyticsEvent.AdComplete(true, AdvertisingNetwork.UnityAds, "CallTrain");
					GameMoney.GetInstance().countAdditionalTrains = 10;
					SetTextCallTrain();
					GameMoney.SaveFile();
					break;
				}
			case ShowResult.Skipped: {
					AnalyticsEvent.AdSkip(true, AdvertisingNetwork.UnityAds, "CallTrain");
					break;
				}
			case ShowResult.Failed: {
					break;
				}
		}
		Time.timeScale = currentTimeScale > 0 ? currentTimeScale : 1.0f;
		currentTimeScale = Time.timeScale;
	}
	
	public void ClickIncreaseSpeed() {
		// With seconds left, clicking switches between normal and double speed. Switching off
		// cancels the tick, so the remaining seconds are kept.
		if (GameMoney.GetInstance().secondsIncreasedSpeed == 0) {
			AnalyticsEvent.StoreItemClick(StoreType.Soft, "IncreaseSpeed");
			if (AdManager.IsReady()) {
				currentTimeScale = Time.timeScale;
				Time.timeScale = 0;
				ShowOptions opts = new ShowOptions { resultCallback = HandleShowResultIncreaseSpeed };
				AdManager.Show(opts);
			}
		} else {
			if (currentTimeScale == 1) {
				currentTimeScale = 2.0f;
				Time.timeScale = currentTimeScale;
				Invoke("TickIncreaseSpeed", 2.0f);
			} else {
				CancelInvoke("TickIncreaseSpeed");
				currentTimeScale = 1.0f;
				Time.timeScale = currentTimeScale;
			}
			SetTextIncreaseSpeed();
		}
	}

	public void ClickCallTrain() {
		if (GameMoney.GetInstance().countAdditionalTrains == 0) {
			AnalyticsEvent.StoreItemClick(StoreType.Soft, "CallTrain");
			if (AdManager.IsReady()) {
				currentTimeScale = Time.timeScale;
				Time.timeScale = 0;
				ShowOptions opts = new ShowOptions { resultCallback = HandleShowResultCallTrain };
				AdManager.Show(opts);
			}
		} else {
			// Spends one extra train and asks startup to queue a spawn.
			GameMoney.GetInstance().countAdditionalTrains--;
			SetTextCallTrain();

			startupComponent.AddTaskToSpawnTrain();
		}
	}
}
