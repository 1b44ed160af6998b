/*
 * Clears the hangar for the train and charges for it. Init adds the portraits, blocks the camera,
 * and places Quest2 and the rail at their start positions. It also spawns trash and looks up the
 * QuestManager. At step 2 the dialog hides and 40 money is taken. A DOTween sequence then clears
 * the trash and rolls the train in. When it ends, it clears bBlock, advances the dialog through
 * QuestManager and shows the layer again. Henry enters at step 6.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class QuestLevel6 : MonoBehaviour, IQuestLevel
{
	private DialogLayer DialogPersonsLayer;
	private GameObject henry;
	private GameObject son;
	private GameObject trash;
	public GameObject angar;
	public Transform rail;
	public Transform Quest2;
	public QuestManager qm;
	private bool bBlock=false;
	public void Init()
	{
		this.enabled = false;
		DialogPersonsLayer =  GameObject.Find("Canvas").transform.Find("DialogPersonsLayer").GetComponent<DialogLayer>();
		
		henry = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogLeft"),DialogPersonsLayer.transform);
		henry.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Henry");
		henry.GetComponentInChildren<Image>().SetNativeSize();
		// Henry stays hidden until step 6.
		henry.SetActive(false);
		son = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogRight"),DialogPersonsLayer.transform);
		son.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Son");
		son.GetComponentInChildren<Image>().SetNativeSize();
		DialogPersonsLayer.NeedToShowImediatly();
		GameObject.Find("Main Camera").GetComponent<CameraRotateController>().Block();
		angar.SetActive(true);

		Quest2 = GameObject.Find("Quest2").transform;
		// z starts at -23 so that step 2 can roll Quest2 forward to z = 0.
		Quest2.position = new Vector3(0f,1f,-23f);

		rail = GameObject.Find("railObj").transform;
		// The rail starts at y -3, and step 2 raises it to -2.3.
		rail.position = new Vector3(0,-3f,11f);

		trash = Instantiate(Resources.Load<GameObject>("questImages/prefabTrash"),GameObject.Find("Angar").transform);

		qm = GameObject.Find("QuestManager").GetComponent<QuestManager>(); 
	}
	public void OnNextDialog(int iNumDialog)
	{
		if(iNumDialog==2)
		{
			// From here, IsNextDialogNeedWait returns true until the final callback.
			bBlock = true;
			Sequence seq = DOTween.Sequence();
			// Timeline: from 0 to 2 s the trash slides to x -7 and flattens along z. At 2 s the
			// trash is hidden. From 2 to 3 s the rail rises. From 3 to 8 s Quest2 moves from z -23
			// to 0. At 8 s the callback runs.
			seq.Append(trash.transform.DOMoveX(-7f,2f))
					.Insert(0f,trash.transform.DOScaleZ(0f,2f))
					.AppendCallback(()=>{
						trash.SetActive(false);
					})
					.Append(rail.DOMoveY(-2.3f,1f))
					.Append(Quest2.DOMoveZ(0,5f))
					.AppendCallback(()=>{
						bBlock = false;
						qm.OnNextDialog();
						DialogPersonsLayer.NeedToShow();
					});

			DialogPersonsLayer.NeedToHide();
			son.GetComponent<Animator>().SetTrigger("FromDefaultToSilence");
			// The money is taken when step 2 begins, not when the sequence finishes.
			GameMoney.GetInstance().IncrementMoney(-40);
			GameMoney.SaveFile();
		}
		if(iNumDialog==3)
		{
			son.GetComponent<Animator>().SetTrigger("FromSilenceToDefault");
		}
		if(iNumDialog==4)
		{
			
		}
		if(iNumDialog==6)
		{
			henry.SetActive(true);
			henry.GetComponent<Animator>().SetTrigger("LeftToRight");
			son.GetComponent<Animator>().SetTrigger("FromDefaultToSilence");
		}
		if(iNumDialog==7)
		{
			son.GetComponent<Animator>().SetTrigger("FromSilenceToDefault");
			henry.GetComponent<Animator>().SetTrigger("FromDefaultToSilence");
		}
		if(iNumDialog==8)
		{
			son.GetComponent<Animator>().SetTrigger("FromSpeakToDefault");
			henry.GetComponent<Animator>().SetTrigger("FromSilenceToDefault");
			DialogPersonsLayer.NeedToHide();
		}
	}

	void Start ()
	{
		this.enabled = false;
	}
	public void OnLight()
	{
	}
	public void OnDetailRepair(string szNameInternal)
	{

	}
	public void OnBuyDetailButton()
	{
		
	}
	public bool IsNextDialogNeedWait()
	{
		return bBlock;
	}
	/// <summary>
	/// Init does not run here, so the portraits, trash, rail, Quest2 and qm stay unset.
	/// OnNextDialog needs Init first.
	/// </summary>
	public void InitOnButtonAngar()
	{
		this.enabled=false;
		angar.SetActive(true);
		
	}
}
