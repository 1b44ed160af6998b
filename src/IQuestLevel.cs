/// <summary>
/// One level's scripted quest, driven by QuestManager.
/// </summary>
public interface IQuestLevel
{
    void Init();
    void InitOnButtonAngar();
    void OnLight();
    void OnNextDialog(int iNumDialog);
    bool IsNextDialogNeedWait();
    void OnDetailRepair(string szNameInternal);
    void OnBuyDetailButton();
}
