/*
 * Runs the quest screen shown between levels. On the first visit, Start shows the title panel,
 * creates the ad singleton and migrates saved level progress. Later visits go straight to
 * ShowCurrentQuest, which picks an IQuestLevel component by the saved level number and fades in.
 * The fader callbacks then show dialog text. Each OnNextDialog advances the localization key
 * "Dialog{level}.{n}" until no translation is returned, which reveals the start-level button.
 * Starting fades to dark, and OnStopFaderDark then either loads scene2 or shows the quest.
 */
using DG.Tweening;
using Lean.Localization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class QuestManager : LeanLocalizedBehaviour, IScreenFaderCallback
{
    #region Переменные
    public GameObject StartPanel; //Стартовая панель с заголовком
    public ScreenFader screenFader; //Экран погашения - универсальный скрипт
    public GameObject Angar; //Ангар на главном экране
    public GameObject QuestImageGroup;
    public Button startGameButton;//Стартовая кнопка
    int iCurDialog;//Номер текущего диалога
    IQuestLevel questLevel;//Квест - текущий уровень
    public GameObject panelDialog;//Панель диалога
    public Text textDialog;//Текстовая часть диалога
    public GameObject startLevelButton;//Кнопка - старт игры
    public bool bStartLevel;
    /// <summary>
    /// Static, so it survives scene reloads. Once the title has been passed, coming back to this
    /// scene skips it.
    /// </summary>
    private static bool s_bStartScreeenShown = false;
    /// <summary>
    /// When false, the dialog is skipped and the start-level button appears as soon as the fade-in
    /// ends.
    /// </summary>
    public static bool s_bShowTextDialog = true;
    public DetailManager detailManager;
    private string szCurDialogName;

    #endregion

    #region Отработка основных (стандартных) событий Unity
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Registered before any fader call below, because ToLightImmidiate calls OnStopFaderLight
        // right away.
        screenFader.Init(this);

        if (s_bStartScreeenShown)
        {
            ShowCurrentQuest();
        }
        else
        {
            AdManager.GetInstance();
            // Goes light at once. With s_bStartScreeenShown still false, OnStopFaderLight skips
            // questLevel.OnLight and shows dialog 0.
            screenFader.ToLightImmidiate();
            // These blocks run in order, each rewriting level_known, capping level and dropping
            // the level save. For example, level_known 9 with level 8 becomes 11/8. The 11 block
            // then skips because 8 < 10, and the last check raises level_known to 12.
            if (GameMoney.GetInstance().level_known == 9 && GameMoney.GetInstance().level >= 8)
            {
                GameMoney.GetInstance().level_known = 11;
                GameMoney.GetInstance().level = 8;
                GameMoney.SaveFile();
                LevelSerializer.RemoveLevelSave();
            }
            if (GameMoney.GetInstance().level_known == 10 && GameMoney.GetInstance().level >= 9)
            {
                GameMoney.GetInstance().level_known = 11;
                GameMoney.GetInstance().level = 9;
                GameMoney.SaveFile();
                LevelSerializer.RemoveLevelSave();
            }
            if (GameMoney.GetInstance().level_known == 11 && GameMoney.GetInstance().level >= 10)
            {
                GameMoney.GetInstance().level_known = 12;
                GameMoney.GetInstance().level = 10;
                GameMoney.SaveFile();
                LevelSerializer.RemoveLevelSave();
            }
            if (GameMoney.GetInstance().level_known < 12)
            {
                GameMoney.GetInstance().level_known = 12;
                GameMoney.SaveFile();
            }
        }
    }
    #endregion
    #region Собственные методы

    void ShowCurrentQuest()
    {
        StartPanel.SetActive(false);
        panelDialog.SetActive(true);

        // Reset so the fade-in shows dialog 0 and the first OnNextDialog shows dialog 1.
        iCurDialog = 0;
        //Слой + картинки для уровня
        switch (GameMoney.GetInstance().level)
        {
            case 1:
                QuestImageGroup.SetActive(true);
                questLevel = gameObject.AddComponent<QuestLevel1>();
                break;
            case 2:
                QuestImageGroup.SetActive(true);
                questLevel = gameObject.AddComponent<QuestLevel2>();
                break;
            case 3:
                QuestImageGroup.SetActive(true);
                questLevel = gameObject.AddComponent<QuestLevel3>();
                break;
            case 4:
                QuestImageGroup.SetActive(true);
                questLevel = gameObject.AddComponent<QuestLevel4>();
                break;
            case 5:
                // Levels 5 and 6 are handed the hangar object instead of running InitAngar here.
                questLevel = gameObject.AddComponent<QuestLevel5>();
                ((QuestLevel5)questLevel).angar = Angar;
                break;
            case 6:
                questLevel = gameObject.AddComponent<QuestLevel6>();
                ((QuestLevel6)questLevel).angar = Angar;
                break;
            case 7:
                InitAngar();
                questLevel = gameObject.AddComponent<QuestLevel7>();
                // For a fresh level 7, the quest component supplies the starting dialog number and
                // its text is set now.
                if (!LevelSerializer.isExist())
                {
                    iCurDialog = ((QuestLevel7)questLevel).GetNewDialogNum();
                    szCurDialogName = "Dialog" + GameMoney.GetInstance().level + "." + iCurDialog;
                    textDialog.text = LeanLocalization.GetTranslationText(szCurDialogName);
                }
                break;
            case 8:
                InitAngar();
                questLevel = gameObject.AddComponent<QuestLevel8>();
                break;
            case 9:
                InitAngar();
                questLevel = gameObject.AddComponent<QuestLevel9>();
                break;
            case 10:
                InitAngar();
                questLevel = gameObject.AddComponent<QuestLevel10>();
                break;
            case 11:
                InitAngar();
                questLevel = gameObject.AddComponent<QuestLevel11>();
                break;
            default:
                InitAngar();
                questLevel = gameObject.AddComponent<QuestLevelDefault>();
                break;
        }

        // A level save means play resumes mid-level, so the quest gets InitOnButtonAngar instead
        // of Init.
        if (LevelSerializer.isExist())
        {
            questLevel.InitOnButtonAngar();
        }
        else
        {
            questLevel.Init();
        }
        screenFader.ToLight();
    }

    /// <summary>
    /// Shows the hangar, loads train data and marks repaired parts on the hangar model. The detail
    /// manager gets only the first in-game train, so in_game must not be empty.
    /// </summary>
    void InitAngar()
    {
        Angar.SetActive(true);
        QuestTrainInfo.Deserialize();
        QuestTrainInfo.InitTrains(Angar.transform);
        detailManager.gameObject.SetActive(true);
        detailManager.InitDetails(QuestTrainInfo.questTrainsInfo.in_game[0]);
    }

    public void OnStart()
    {
        // Отключить кнопку старт чтобы не было двойных нажатий
        startGameButton.interactable = false;
        // Set before fading, so the coming OnStopFaderLight calls questLevel.OnLight and later
        // scene loads skip the title.
        s_bStartScreeenShown = true;
        screenFader.ToDark();
    }

    public void OnStopFaderDark()
    {
        //Если нажата кнопка старт "игры" - переходим на новую сцену
        if (bStartLevel || LevelSerializer.isExist())
        {
            SceneManager.LoadScene("scene2", LoadSceneMode.Single);
        }
        else
        {
            ShowCurrentQuest();
        }
    }

    public void OnStopFaderLight()
    {
        // Включить кнопку старт
        startGameButton.interactable = true;
        if (s_bShowTextDialog)
        {
            // On the title screen's immediate fade-in the title hasn't been passed yet, so no
            // quest reacts.
            if (s_bStartScreeenShown && (questLevel != null))
            {
                questLevel.OnLight();
            }
            //По текущему квесту определить текущий диалог
            szCurDialogName = "Dialog" + GameMoney.GetInstance().GetLevelAsString() + "." + iCurDialog;
            textDialog.text = LeanLocalization.GetTranslationText(szCurDialogName);
        }
        else
        {
            startLevelButton.SetActive(true);
            // Sets the counter to 1000, so a later OnNextDialog asks for key Dialog{level}.1001.
            iCurDialog = 1000;
        }
        // The dialog panel catches clicks only from the moment the fade-in has finished.
        panelDialog.GetComponent<Image>().raycastTarget = true;
    }

    public void OnNextDialog()
    {
        // While the quest level asks to wait, the click is ignored and the counter does not
        // advance.
        if (questLevel != null && questLevel.IsNextDialogNeedWait())
        {
            return;
        }

        iCurDialog++;
        //После нажатия перейти на следующий диалог
        if (questLevel != null)
        {
            // The quest level sees the new number before the text changes; QuestLevel9, for
            // example, reacts to 3 and 4.
            questLevel.OnNextDialog(iCurDialog);
        }

        string szCurDialogText = LeanLocalization.GetTranslationText("Dialog" + GameMoney.GetInstance().GetLevelAsString() + "." + iCurDialog);
        // A null translation is taken as the end of the dialog: the start-level button appears and
        // the text is cleared.
        if(szCurDialogText != null)
        {
            szCurDialogName = "Dialog" + GameMoney.GetInstance().GetLevelAsString() + "." + iCurDialog;
            textDialog.text = szCurDialogText;
        }
        else
        {
            startLevelButton.SetActive(true);
            szCurDialogName = string.Empty;
            textDialog.text = string.Empty;
        }
    }

    public void OnStartLevelButton()
    {
        // Stores the repair price threshold that the alert icon reads, before the scene is left.
        QuestTrainInfo.updateMinMoneyValue();
        bStartLevel = true;
        screenFader.ToDark();
        startLevelButton.GetComponent<Button>().interactable = false;
    }

    public void OnBuyDetailButton()
    {
        // questLevel is set only by ShowCurrentQuest, so these relays assume a quest is showing.
        questLevel.OnBuyDetailButton();
    }

    public void OnDetailRepair(string szNameInternal)
    {
        questLevel.OnDetailRepair(szNameInternal);
    }

    public override void UpdateTranslation(LeanTranslation translation)
    {
        // Reapplies the current dialog text when the language changes. An empty key, or a
        // translation equal to "Animation", shows nothing.
        if (textDialog != null && szCurDialogName != null)
        {
            string szCurDialogText = LeanLocalization.GetTranslationText(szCurDialogName);
            if (szCurDialogName == string.Empty || szCurDialogText == "Animation")
            {
                szCurDialogText = string.Empty;
            }

            textDialog.text = szCurDialogText;
        }
    }


    #endregion
}
