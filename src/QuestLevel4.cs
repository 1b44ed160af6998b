/*
 * Runs a two-portrait dialog, Unkle on the left and Son on the right, over the full-screen image.
 * OnNextDialog switches their animator states for steps 1 to 3. Step 1 makes Son speak, step 2
 * gives the turn to Unkle, and step 3 returns both to default and hides the layer. Init must run
 * before OnNextDialog or OnLight. The dialog never waits here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class QuestLevel4 : MonoBehaviour, IQuestLevel
{
	private DialogLayer DialogPersonsLayer;
	private GameObject unkle;
	private GameObject son;
	public Image questFullScreenImage;
	public void Init()
	{
		this.enabled = false;
		// Transform.Find also finds inactive children, so the layer can start hidden.
		DialogPersonsLayer =  GameObject.Find("Canvas").transform.Find("DialogPersonsLayer").GetComponent<DialogLayer>();

		questFullScreenImage = GameObject.Find("QuestFullScreenImage").GetComponent<Image>();
		questFullScreenImage.overrideSprite = Resources.Load<Sprite>("questImages/level2.2");
		questFullScreenImage.GetComponent<AspectRatioFitter>().aspectRatio = 2.181818f;//по факту 2,18181
		
		unkle = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogLeft"),DialogPersonsLayer.transform);
		unkle.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Unkle");
		unkle.GetComponentInChildren<Image>().SetNativeSize();
		son = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogRight"),DialogPersonsLayer.transform);
		son.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Son");
		son.GetComponentInChildren<Image>().SetNativeSize();
		DialogPersonsLayer.NeedToShowImediatly();
	}
	public void OnNextDialog(int iNumDialog)
	{
		// Son speaks and Unkle falls silent.
		if(iNumDialog==1)
		{
			son.GetComponent<Animator>().SetTrigger("FromSilenceToSpeak");
			unkle.GetComponent<Animator>().SetTrigger("FromDefaultToSilence");
		}
		// The turn passes from Son to Unkle.
		if(iNumDialog==2)
		{
			son.GetComponent<Animator>().SetTrigger("FromSpeakToSilence");
			unkle.GetComponent<Animator>().SetTrigger("FromSilenceToSpeak");
		}
		// Both portraits return to default before the layer hides.
		if(iNumDialog==3)
		{
			son.GetComponent<Animator>().SetTrigger("FromSilenceToDefault");
			unkle.GetComponent<Animator>().SetTrigger("FromSpeakToDefault");
			DialogPersonsLayer.NeedToHide();
		}

	}

	void Start ()
	{
		this.enabled = false;
	}
	public void OnLight()
	{
		son.GetComponent<Animator>().SetTrigger("FromDefaultToSilence");
	}
	public void OnDetailRepair(string szNameInternal)
	{

	}
	public void OnBuyDetailButton()
	{
		
	}
	public bool IsNextDialogNeedWait()
	{
		// This level has no tween that the next dialog must wait for.
		return false;
	}
	public void InitOnButtonAngar()
	{
		// Calls the full Init again, which instantiates a new pair of portraits.
		Init();
	}
}
