/*
 * Drives one creature that can join the player's herd. AddToHerd marks it as an ally, subscribes
 * to the player's attacks so it takes on an enemy, and starts a once-per-second range check. Each
 * frame an ally counts down its aggro and attack timers. In physics steps it turns toward its
 * target and walks forward while the last range check found the target too far. Attacks go through
 * AE_Attack, which runs both from the cooldown check and from animation events.
 */
using System.Collections;
using UnityEngine;

public class Ally : MonoBehaviour, IInterractable
{
    public bool ally;
    public bool child_flag;
    public float move_speed;
    public int damage;
    /// <summary>
    /// Squared distances compared against sqrMagnitude; a range of 10 units is stored as 100.
    /// </summary>
    public float attack_range_sqr;
    public float follow_range_sqr;
    public float agrro_time;
    public float attack_cd;
    public float rotation_speed = 1f;
    public Animator anim;
    public AnimationEventRef anim_event;
    public GameObject prefab;
    public StatisticBox statBox;

    private float current_attack_cd;
    private float current_agrro_time;
    private NPCBehaviour enemy;
    private PlayerController player;
    private Transform target;
    private bool out_of_range;
    private Quaternion target_rotation;

    public event System.Action<Ally> OnTame;
    public bool AttackingEnemy => enemy != null;

    public void AddToHerd()
    {
        ally = true;
        statBox.AddToHerd();
        player = PlayerController.Instance;
        // Keeps the first live enemy while aggro lasts, but every player attack refreshes the aggro
        // timer.
        player.OnAttackEnemy += (NPCBehaviour obj) => {
            if (enemy == null || enemy.Dead)
            {
                enemy = obj;
            }
            target = enemy.transform;
            anim.SetBool("Agrro", true);
            current_agrro_time = agrro_time;
        };
        // The tame event fires after ally is set, so listeners that read ally see this creature as
        // tamed.
        OnTame?.Invoke(this);
        anim_event.Init(new System.Action[] { AE_Attack });
        StartCoroutine("cr_CheckRange");
    }

    public void MakeBaby()
    {
        Singleton<AchievementsDataManager>.Instance.IncrementAchievmentById(14);
        child_flag = true;
    }

    private void Update()
    {
        if (!ally)
            return;
        CheckAgrroTimer();
        CheckAttackTimer();
    }

    private void CheckAgrroTimer()
    {
        if (current_agrro_time > 0)
        {
            current_agrro_time -= Time.deltaTime;
        }
        else
        {
            // When aggro runs out, the ally drops its enemy and goes back to following the player.
            enemy = null;
            target = player.transform;
            anim.SetBool("Agrro", false);
        }
    }

    private void CheckAttackTimer()
    {
        if (current_attack_cd > 0)
        {
            current_attack_cd -= Time.deltaTime;
        }
        else
        {
            // With no cooldown left, an attack is tried every frame. It only lands and restarts
            // the cooldown when an enemy is within attack range.
            anim.SetTrigger("AttackEnable");
            AE_Attack();
        }

    }

    private void AE_Attack()
    {
        if (!AttackingEnemy || (enemy.transform.position - transform.position).sqrMagnitude > attack_range_sqr)
            return;
        enemy.TakeDamage(damage);
        current_attack_cd = attack_cd;
    }

    IEnumerator cr_CheckRange()
    {
        var wfs = new WaitForSeconds(1);

        while (true)
        {
            yield return wfs;
            if (!ally)
                continue;
            if (target == null)
                continue;
            // Enemies are chased until inside attack range and the player until inside follow
            // range. out_of_range changes only here, once a second.
            out_of_range = (target.position - transform.position).sqrMagnitude > (AttackingEnemy ? attack_range_sqr : follow_range_sqr);
            anim.SetBool("InterractRange", !out_of_range);
        }
    }

    private void FixedUpdate()
    {
        if (target == null)
            return;
        target_rotation = Quaternion.LookRotation(target.position - transform.position);
        // Each step closes a fraction of the remaining angle, scaled by rotation_speed, so the
        // turn slows as it nears the target.
        transform.rotation = Quaternion.Slerp(transform.rotation, target_rotation, Time.fixedDeltaTime * rotation_speed);
        if (out_of_range)
        {
            transform.Translate(0, 0, move_speed * Time.fixedDeltaTime);
        }
    }

    public MonoBehaviour GetMB()
    {
        return this;
    }

    public InterractableType interractale_type => InterractableType.Ally;
}
