/*
 * Stages a three-portrait dialog with Henry, Son and a lady, using DOTween instead of animators.
 * Init places each portrait and mirrors the lady. It also blocks camera rotation until step 5.
 * Each step brings the speaker to scale 1 and full colour, and dims the others to scale 0.8 and
 * grey 0.35 over one second. Steps 3 and 5 also slide portraits sideways. Init must run before
 * OnNextDialog or OnLight.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class QuestLevel8 : MonoBehaviour, IQuestLevel
{
	private DialogLayer DialogPersonsLayer;
	private GameObject henry;
	private GameObject son;
	private GameObject lady;
	public Image questFullScreenImage;
	private bool bBlockDialog=false;

	public void Init()
	{
		this.enabled = false;
		DialogPersonsLayer =  GameObject.Find("Canvas").transform.Find("DialogPersonsLayer").GetComponent<DialogLayer>();
		
		henry = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogDotweenLeft"),DialogPersonsLayer.transform);
		henry.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Henry");
		henry.GetComponentInChildren<Image>().SetNativeSize();
		// anchoredPosition is a Vector2, so the z of this Vector3 is dropped.
		henry.GetComponent<RectTransform>().anchoredPosition = new Vector3(400,200,0);

		son = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogDotweenRight"),DialogPersonsLayer.transform);
		son.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Son");
		son.GetComponentInChildren<Image>().SetNativeSize();
		son.GetComponent<RectTransform>().anchoredPosition = new Vector3(-600,200,0);

		lady = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogDotweenLeft"),DialogPersonsLayer.transform);
		lady.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/LadyM");
		lady.GetComponentInChildren<Image>().SetNativeSize();
		// An x scale of -1 mirrors the lady so she faces the other way. Her later scale tweens
		// keep x negative.
		lady.GetComponent<RectTransform>().localScale = new Vector3(-1,1,1);
		lady.GetComponent<RectTransform>().anchoredPosition = new Vector3(-260,200,0);

		GameObject.Find("Main Camera").GetComponent<CameraRotateController>().Block();

		DialogPersonsLayer.NeedToShowImediatly();
	}
	public void OnNextDialog(int iNumDialog)
	{
		if(iNumDialog==2)
		{
			// Son comes forward while Henry dims.
			son.GetComponent<RectTransform>().DOScale(1f,1f);
			son.GetComponent<Image>().DOColor(new Color(1f,1f,1f), 1f);

			henry.GetComponent<RectTransform>().DOScale(0.8f,1f);
			henry.GetComponent<Image>().DOColor(new Color(0.35f,0.35f,0.35f), 1f);

		}
		if(iNumDialog==3)
		{
			son.GetComponent<RectTransform>().DOScale(0.8f,1f);
			son.GetComponent<Image>().DOColor(new Color(0.35f,0.35f,0.35f), 1f);

			// Henry (x 400) and the lady (x -260) trade places. InOutBack overshoots a little at
			// both ends of each move.
			henry.GetComponent<RectTransform>().DOAnchorPosX(-260,1).SetEase(Ease.InOutBack);
			lady.GetComponent<RectTransform>().DOAnchorPosX(400,1).SetEase(Ease.InOutBack);
		}
		if(iNumDialog==4)
		{
			son.GetComponent<RectTransform>().DOScale(1f,1f);
			son.GetComponent<Image>().DOColor(new Color(1f,1f,1f), 1f);
			// x is -0.8, not 0.8, so the lady stays mirrored as she shrinks.
			lady.GetComponent<RectTransform>().DOScale(new Vector3(-0.8f,0.8f,0.8f), 1f);
			lady.GetComponent<Image>().DOColor(new Color(0.35f,0.35f,0.35f), 1f);
		}
		if(iNumDialog==5)
		{
			// Son moves from -600 to 300, and the lady returns from 400 to -260.
			son.GetComponent<RectTransform>().DOAnchorPosX(300,1).SetEase(Ease.InOutBack);
			lady.GetComponent<RectTransform>().DOAnchorPosX(-260,1).SetEase(Ease.InOutBack);
			DialogPersonsLayer.NeedToHide();

			// This releases the camera block that Init set.
			GameObject.Find("Main Camera").GetComponent<CameraRotateController>().Unblock();
			
		}
	}

	void Start ()
	{
		this.enabled = false;
	}
	public void OnLight()
	{
		// Son dims in the same way an inactive speaker does.
		son.GetComponent<RectTransform>().DOScale(0.8f,1f);
		son.GetComponent<Image>().DOColor(new Color(0.35f,0.35f,0.35f), 1f);
	}
	public void OnDetailRepair(string szNameInternal)
	{
		
	}
	public void OnBuyDetailButton()
	{
		
	}
	public bool IsNextDialogNeedWait()
	{
		return bBlockDialog;
	}
	public void InitOnButtonAngar()
	{
		this.enabled=false;
	}
}
