using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Shows current experience against the amount needed for the next level each time the box is
/// enabled.
/// </summary>
public class ExperienceBox : MonoBehaviour
{
    [SerializeField]
    private Text expText;
    [SerializeField]
    private Slider expBar;

    void OnEnable()
    {
        Show();
    }

    private void Show()
    {
        // The table is indexed from zero while levels start at one, so level 1 reads entry 0; the
        // top level, past the table's end, reads its last entry. A level of 0 would index out of
        // range.
        int maxExp = StaticData.ExpToNewLvl[Mathf.Min(StaticData.PlayerLevel, StaticData.ExpToNewLvl.Length)-1];
        int exp = StaticData.PlayerExp;
        expText.text = exp + "/" + maxExp;

        expBar.maxValue = maxExp;
        expBar.value = exp;
    }

}
