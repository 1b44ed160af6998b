/*
 * Opens the hangar view for a dialog step. Init adds Unkle and Son portraits and blocks camera
 * rotation. It shows the angar object, hides Quest2 and railObj, and places trash under Angar.
 * OnNextDialog handles only indices 3 to 5: Son speaks, then Unkle speaks, then both return to
 * default and the layer hides. The dialog never waits here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class QuestLevel5 : MonoBehaviour, IQuestLevel
{
	private DialogLayer DialogPersonsLayer;
	private GameObject unkle;
	private GameObject son;
	/// <summary>
	/// This field is not assigned in this class, so it must point to an object before Init runs.
	/// </summary>
	public GameObject angar;
	public void Init()
	{
		this.enabled = false;
		DialogPersonsLayer =  GameObject.Find("Canvas").transform.Find("DialogPersonsLayer").GetComponent<DialogLayer>();
		
		unkle = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogLeft"),DialogPersonsLayer.transform);
		unkle.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Unkle");
		unkle.GetComponentInChildren<Image>().SetNativeSize();
		son = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogRight"),DialogPersonsLayer.transform);
		son.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Son");
		son.GetComponentInChildren<Image>().SetNativeSize();
		DialogPersonsLayer.NeedToShowImediatly();
		// Camera rotation stays blocked; nothing in this class unblocks it.
		GameObject.Find("Main Camera").GetComponent<CameraRotateController>().Block();
		angar.SetActive(true);
		// GameObject.Find returns only active objects, so Quest2 and railObj must be active when
		// Init runs.
		GameObject.Find("Quest2").SetActive(false);
		GameObject.Find("railObj").SetActive(false);

		// The trash instance is not stored, so this class cannot move it or remove it later.
		Instantiate(Resources.Load<GameObject>("questImages/prefabTrash"),GameObject.Find("Angar").transform);
	}
	public void OnNextDialog(int iNumDialog)
	{
		// Indices 1 and 2 bring no portrait change.
		if(iNumDialog==3)
		{
			son.GetComponent<Animator>().SetTrigger("FromSilenceToSpeak");
			unkle.GetComponent<Animator>().SetTrigger("FromDefaultToSilence");
		}
		if(iNumDialog==4)
		{
			son.GetComponent<Animator>().SetTrigger("FromSpeakToSilence");
			unkle.GetComponent<Animator>().SetTrigger("FromSilenceToSpeak");
		}
		if(iNumDialog==5)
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
		Init();
	}
}
