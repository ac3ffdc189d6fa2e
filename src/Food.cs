/*
 * Defines an edible interactable carrying stat bonuses. Eated picks the health and hunger values,
 * shows them in a popup, then raises OnEat, which ConfineBot uses to report the eating and destroy
 * the object.
 */
using UnityEngine;

[System.Serializable]
public class StatValuePair
{
    public StatType type;
    public int value;
}

public class Food : MonoBehaviour, IInterractable
{
    [Header("Food info")]
    public StatValuePair[] values;

    [SerializeField]
    protected InterractableType obj_interractable_type;
    public event System.Action<Food> OnEat;

    public FoodType TypeOfFood { get { return type_of_food; } }

    [SerializeField]
    private FoodType type_of_food;

    public string[] task_keys;
    public bool enable_to_eat = true;

    public virtual void Eated()
    {
        var hp = 0;
        var food = 0;

        foreach (var key in values)
        {
            // If a stat appears more than once the last entry wins; a missing stat shows as 0.
            if (key.type == StatType.health)
                hp = key.value;

            if (key.type == StatType.hunger)
                food = key.value;
        }

        MainConroller.Instance.popup.Show(string.Format("Health +{0} \n Food +{1}", hp, food));

        if (OnEat != null) OnEat(this);
    }

    public virtual InterractableType interractale_type
    {
        get { return obj_interractable_type; }
    }

    public MonoBehaviour GetMB()
    {
        return this;
    }
}
