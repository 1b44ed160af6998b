/*
 * Drives the boiler-repair step. GetNewDialogNum finds the RepairBoiler detail, locks its buy
 * button, and picks where the dialog starts. At step 2 the dialog hides, bBlockDialog is set, the
 * boiler button is unlocked, and the overlay BuyDetailButton appears. OnBuyDetailButton locks the
 * overlay and clicks the boiler's own button. OnDetailRepair then hides the overlay and releases
 * the block.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class QuestLevel7 : MonoBehaviour, IQuestLevel
{
	private DialogLayer DialogPersonsLayer;
	private GameObject henry;
	private GameObject son;
	public Image questFullScreenImage;
	private DetailScript boiler;
	private GameObject buyDetailButton;
	private bool bBlockDialog=false;

	public void Init()
	{
		this.enabled = false;
		DialogPersonsLayer =  GameObject.Find("Canvas").transform.Find("DialogPersonsLayer").GetComponent<DialogLayer>();
		
		henry = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogLeft"),DialogPersonsLayer.transform);
		henry.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Henry");
		henry.GetComponentInChildren<Image>().SetNativeSize();
		son = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogRight"),DialogPersonsLayer.transform);
		son.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Son");
		son.GetComponentInChildren<Image>().SetNativeSize();

		// Transform.Find can reach an inactive child, so BuyDetailButton can start hidden.
		buyDetailButton = GameObject.Find("Canvas").transform.Find("BuyDetailButton").gameObject;
		DialogPersonsLayer.NeedToShowImediatly();
	}
	public int GetNewDialogNum()
	{
		// Takes the first DetailView whose trainPart is RepairBoiler. If none matches, boiler
		// stays null unless an earlier call set it, and the check below then throws.
		GameObject[] go = GameObject.FindGameObjectsWithTag("DetailView");
		foreach(var tmp in go)
		{
			if(tmp.GetComponent<DetailScript>().trainPart.NameInternal == "RepairBoiler")
			{
				boiler = tmp.GetComponent<DetailScript>();
				// The boiler button stays non-interactable until step 2 turns it back on.
				boiler.buyButton.interactable = false;
				break;
			}
		}
		// IsActive means active and enabled, whatever interactable is set to. A visible button
		// gives 0; a hidden one gives 3.
		if(boiler.buyButton.IsActive())
			return 0;//перси котлу
		return 3;//сын старший лейтенант
	}
	public void OnNextDialog(int iNumDialog)
	{
		if(iNumDialog==2)
		{
			DialogPersonsLayer.NeedToHide();
			son.GetComponent<Animator>().SetTrigger("FromDefaultToSilence");
			// Stays set until OnDetailRepair clears it.
			bBlockDialog = true;
			boiler.buyButton.interactable = true;
			buyDetailButton.SetActive(true);
		}
		if(iNumDialog==3)
		{
			son.GetComponent<Animator>().SetTrigger("FromSilenceToDefault");
		}
	}

	void Start ()
	{
		this.enabled = false;
	}
	public void OnLight()
	{
		henry.GetComponent<Animator>().SetTrigger("FromDefaultToSilence");
	}
	public void OnDetailRepair(string szNameInternal)
	{
		// Clears the hold on any repair; szNameInternal is not checked. The hangar opened from a
		// level (InitOnButtonAngar) has no buy button.
		if (buyDetailButton) buyDetailButton.SetActive(false);
		bBlockDialog = false;
	}
	public void OnBuyDetailButton()
	{
		buyDetailButton.GetComponent<Button>().interactable = false;
		// Runs the same onClick handlers as a real press on the boiler's buy button.
		boiler.buyButton.onClick.Invoke();
	}
	public bool IsNextDialogNeedWait()
	{
		return bBlockDialog;
	}
	public void InitOnButtonAngar()
	{
		// Init does not run here, so buyDetailButton stays null, which OnDetailRepair checks for.
		this.enabled=false;
	}
}
