/*
 * Runs one dialog scene of the quest. Init loads sprites onto two full-screen images that already
 * exist, adds a news image, and adds Henry, Unkle and Son portraits under the dialog layer.
 * OnNextDialog then reacts to each dialog index by firing portrait animator triggers. At step 2 it
 * runs a DOTween sequence that zooms and fades the home and news images. bBlockDialog stays true
 * from the start of that sequence until its last callback, and IsNextDialogNeedWait reports it.
 * Init must run before OnNextDialog or OnLight, because both use the portraits Init creates.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class QuestLevel3 : MonoBehaviour, IQuestLevel
{
	private DialogLayer DialogPersonsLayer;
	private GameObject unkle;
	private GameObject son;
	private GameObject henry;
	public Image imageHome;
	public Image imageNews;
	public Image imageParovoz;
	public GameObject QuestFullScreenImageAnimationObj;
	private bool bBlockDialog=false;

	void Start ()
	{
		this.enabled = false;
	}
	public void Init()
	{
		this.enabled = false;
		// Transform.Find also finds inactive children, so the dialog layer can be hidden when this
		// runs.
		DialogPersonsLayer =  GameObject.Find("Canvas").transform.Find("DialogPersonsLayer").GetComponent<DialogLayer>();
		imageParovoz = GameObject.Find("QuestFullScreenImage").GetComponent<Image>();
		imageParovoz.overrideSprite = Resources.Load<Sprite>("questImages/level2.2");
		imageParovoz.GetComponent<AspectRatioFitter>().aspectRatio = 2.181818f;//по факту 2,18181
		

		imageHome = GameObject.Find("QuestFullScreenImage2").GetComponent<Image>();
		imageHome.overrideSprite = Resources.Load<Sprite>("questImages/level1.2");
		// Alpha goes back to 1 here because step 2 fades this image to 0.
		imageHome.color = new Color(1f,1f,1f,1f);
		imageHome.GetComponent<AspectRatioFitter>().aspectRatio = 1.87265f;

		imageNews = Instantiate(Resources.Load<GameObject>("questImages/Level3NewsImgPrefab"),GameObject.Find("QuestFullScreenImageAnimationObj").transform).GetComponent<Image>();

		henry = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogLeft"),DialogPersonsLayer.transform);
		henry.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Henry");
		henry.GetComponentInChildren<Image>().SetNativeSize();
		unkle = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogLeft"),DialogPersonsLayer.transform);
		unkle.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Unkle");
		unkle.GetComponentInChildren<Image>().SetNativeSize();
		// Unkle starts hidden and appears only at step 1.
		unkle.SetActive(false);
		son = Instantiate(Resources.Load<GameObject>("questImages/prefabDialogRight"),DialogPersonsLayer.transform);
		son.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("questImages/Son");
		son.GetComponentInChildren<Image>().SetNativeSize();
		DialogPersonsLayer.NeedToShowImediatly();
	}
	public void OnNextDialog(int iNumDialog)
	{
		if(iNumDialog==1)
		{
			// anchoredPosition returns a copy of a struct, so the changed copy has to be written
			// back. An x of 300 becomes -750.
			Vector2 v = henry.GetComponent<RectTransform>().anchoredPosition;
			v.x -=1050;
			henry.GetComponent<RectTransform>().anchoredPosition = v;
			henry.GetComponent<Animator>().SetTrigger("RightToLeftAndFinish");
			unkle.SetActive(true);
			unkle.GetComponent<Animator>().SetTrigger("LeftToRight");
		}
		if(iNumDialog==2)
		{
			// Timeline: both images scale to 2 over 0–2 s and fade alpha to 0 from 0.5 s to 2 s;
			// the callback runs at 2 s and clears the block.
			Sequence seq = DOTween.Sequence();
			bBlockDialog = true;
			seq.Append(imageHome.transform.DOScale(new Vector3(2f,2f,2f),2f))
			.Insert(0,imageNews.transform.DOScale(new Vector3(2f,2f,2f),2f))
			.Insert(0.5f,imageHome.DOColor(new Color(1f,1f,1f,0f),1.5f))
			.Insert(0.5f,imageNews.DOColor(new Color(1f,1f,1f,0f),1.5f))
			.AppendCallback(()=>{
				bBlockDialog = false;
			});
		}
		// Index 3, and any index not tested here, changes nothing.
		if(iNumDialog==4)
		{
			unkle.GetComponent<Animator>().SetTrigger("FromDefaultToSilence");
			son.GetComponent<Animator>().SetTrigger("FromSilenceToSpeak");
		}
		if(iNumDialog==5)
		{
			unkle.GetComponent<Animator>().SetTrigger("FromSilenceToDefault");
			son.GetComponent<Animator>().SetTrigger("FromSpeakToDefault");
			DialogPersonsLayer.NeedToHide();
		}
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
	/// <summary>
	/// True from the start of step 2 until that step's tween sequence ends.
	/// </summary>
	public bool IsNextDialogNeedWait()
	{
		return bBlockDialog;
	}
	/// <summary>
	/// Each call runs the full Init, so it instantiates another news image and another set of
	/// portraits.
	/// </summary>
	public void InitOnButtonAngar()
	{
		Init();
	}
}
