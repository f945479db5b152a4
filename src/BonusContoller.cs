using UnityEngine;
using UnityEngine.UI;

public class BonusContoller : MonoBehaviour
{
    public Text bonusText;
    public Text[] privilegeTexts;

    private int bonus;

    public void SetBonus(int value)
    {
        bonus = value;
        bonusText.text = value.ToString();
    }

    public void SetPrivilege(int index, int level)
    {
        privilegeTexts[index].text = level.ToString();
    }

    // Button handler of privilege index: a bonus is needed to raise it.
    public void OnPrivilege(int index)
    {
        if (bonus > 0) {
            MyNetworkManager.UseBonus(index);
        }
    }
}
