/*
 * Drives a creature's behaviour from spawn to removal. Init resets health, starts a range check
 * that runs every 0.6 seconds, and enters Idle. FixedUpdate then moves the creature each physics
 * step according to its state. SetState switches between idle, walk, aggressive, panic and
 * NPC-battle modes and mirrors them into Animator booleans. The range check attacks the player or
 * an enemy creature, and a cooldown coroutine limits how often it can hit again. Damage from
 * either source lowers hp; at zero, all coroutines stop and cr_Die runs the corpse sequence,
 * raising OnDeath first and OnDestroy last.
 */
using UnityEngine;
using System.Collections;
using System;

public class NPCBehaviour : Food
{
    /// <summary>
    /// In NPCBattler the creature fights another creature for an NPCBattle, and cr_StateTimer does
    /// not change its state.
    /// </summary>
    public enum States
    {
        Idle,
        Walk,
        Agressive,
        Panic,
		NPCBattler
    }

    [Header("General")]
    public bool coward;
    /// <summary>
    /// While this is true after the death timer ends, cr_Die waits frame by frame and does not
    /// raise OnDestroy.
    /// </summary>
    public bool DotReturnPullWhileNotEated;

    public bool agressive;
    public int reward;
    #region Idle

    [Header("Idle")]
    [Range(0f, 1f)]
    public float mobility;
    public float rotation_speed;
    public float walk_speed;
    public float min_state_time;
    public float max_state_time;

    #endregion
    #region Battle
    
    [Header("Battle")]
    public float dash_speed;
    public float attack_cd;
    public float attack_range;
    public float calm_down_distance;
    /// <summary>
    /// Seconds that cr_Die spends floating and tilting the corpse before the final wait.
    /// </summary>
    public float dead_timer;
    /// <summary>
    /// Final z-angle of the corpse, reached linearly over three seconds; with 90, it is at 45 after
    /// 1.5 seconds.
    /// </summary>
    public float rotateOnDeath;

    public int damage;
	public int max_hp;
    public float distanceAgressive;
    #endregion

    [Header("Links")]
    public Animator anim;
    public AnimationEventRef anim_ref;
    public HealthIndicator indicator;
    public Transform head;
    public SphereCollider InteractableTrigger;

    [Header("Sounds")]
    public string attack_snd;
    public string hit_snd;
    public string die_snd;

    public bool isQuest;
    /// <summary>
    /// Set when an attack lands and cleared by cr_AttackCD, so there is at most one hit per
    /// attack_cd.
    /// </summary>
    bool isAttaked;
    PlayerController player;
    public event Action<NPCBehaviour> OnDeath;
    public event Action<NPCBehaviour> OnDestroy;
    Transform _trans;
	public bool eatable_corpse = true;

	/// <summary>
	/// Float, so hp/max_hp gives a fraction for the indicator; 30 of 40 shows 0.75.
	/// </summary>
	float hp;
	Transform target;

    Vector3 direction = Vector3.zero;
    public States state;
    float speed;
    Quaternion target_rotation;
    public Transform trans
    {
        get
        {
            if (_trans == null) _trans = GetComponent<Transform>();
            return _trans;
        }
    }
    Rigidbody _rb;
    public Rigidbody rb
    {
        get
        {
            if (_rb == null) _rb = gameObject.GetComponent<Rigidbody>();
            return _rb;
        }
    }
    
	NPCBattle curBattle;
	bool inSpecialDash;

	float water_level;
	float sqrMagnitudeToPlayer;

    /// <summary>
    /// Handed back to curBattle.battleProgress; it stays -1 until ToNPCBattleState assigns a side.
    /// </summary>
    int battleSide = -1;
	
    public void Init()
    {
		trans.rotation = Quaternion.identity;
		hp = max_hp;
        player = PlayerController.Instance;
        // FixedUpdate keeps the live creature half a unit below this level, and cr_Die lifts the
        // corpse toward it.
        water_level = PlayerController.Instance.water_level;

		if (anim_ref != null)
		{
			anim_ref.Init (Attack);
		}
        
		if (indicator != null && obj_interractable_type != InterractableType.None)
		{
			indicator.Init ();
			indicator.value = 1;
			indicator.Show ();
		}

		// Stops any coroutines still running so that a repeated Init does not leave two
		// range-check loops alive; a lunge that they cut short is ended too.
		StopAllCoroutines ();
		inSpecialDash = false;
        StartCoroutine("cr_CheckRange");

        // Entering Idle starts cr_StateTimer, which begins the idle/walk cycle.
        SetState(States.Idle);
		Idle = true;

        if (obj_interractable_type != InterractableType.None)
        {
            // Interactable creatures can't be eaten while alive. Once enable_to_eat is set,
            // interractale_type reports Food.
            enable_to_eat = false;
        }
        
        isAttaked = false;
    }
    
    /// <summary>
    /// Takes a random direction, flattens it to the horizontal plane and keeps only the yaw, so
    /// walking never tilts the body.
    /// </summary>
    void SetRandomDirection()
    {
		direction = UnityEngine.Random.onUnitSphere;
		direction.y = 0;
		target_rotation = Quaternion.LookRotation (direction);
		target_rotation = Quaternion.Euler (0, target_rotation.eulerAngles.y, 0);
    }

    /// <summary>
    /// Turns toward target_rotation at rotation_speed and moves forward speed units per second; in
    /// Idle, speed is 0, so the creature only turns.
    /// </summary>
    void SimpleMove()
    {
		transform.rotation = Quaternion.Slerp (transform.rotation, target_rotation, Time.fixedDeltaTime * rotation_speed);
		var step = speed * Time.fixedDeltaTime;
		rb.MovePosition(trans.position + trans.forward * step);
    }

    /// <summary>
    /// Does nothing during a lunge, so transformAttack alone moves the body. Forward motion stops
    /// while AttackRange is set.
    /// </summary>
    void BattleMove()
    {
		if (inSpecialDash) {
			return;
		}
		var step = AttackRange ? 0 : dash_speed * Time.fixedDeltaTime;
		// The creature faces its target only when the player's nose tip is farther from the head
		// than the body's origin is.
		if(Vector3.Distance(head.position, PlayerController.Instance.playerNoseTip.position) > Vector3.Distance(head.position, trans.position)){
			trans.LookAt (target);
		}

		 // Removes the pitch and roll that LookAt adds.
		 trans.rotation = Quaternion.Euler(0, trans.eulerAngles.y, 0);

		rb.MovePosition(trans.position + trans.forward * step);
    }

    void FixedUpdate()
    {
		// A corpse is only capped at a height of 100; none of the movement below applies to it.
		if (Dead) 
		{
			if (trans.position.y > 100) 
			{
				var pos = trans.position;
				pos.y = 100;
				trans.position = pos;
			}
			return;
		}
		
		if (trans.position.y > water_level) 
		{
			trans.position = new Vector3(trans.position.x, water_level - 0.5f, trans.position.z);
		}

        // Gives the Animator a new random value each step.
        anim.SetFloat("Rnd", UnityEngine.Random.value);

		// Uses the MainConroller water transform, not water_level, so gravity works only above
		// that surface.
		rb.useGravity = AboveWater;
		
		// && binds tighter than ||, so this means (aggressive and player colour not Hide) or in
		// an NPC battle.
		if (state == States.Agressive && PlayerController.Instance.octopusColorChanger.CurState != ColorChanger.State.Hide ||
			state == States.NPCBattler)
		{
	        BattleMove();
		}
		else
		{
	        SimpleMove();
		}
		if(agressive)
		{
			// distanceAgressive is compared with a squared distance, so a value of 25 triggers at
			// 5 units.
			if ((transform.position - player.position).sqrMagnitude < distanceAgressive &&
				player.octopusColorChanger.CurState != ColorChanger.State.Hide &&
				state != States.NPCBattler)
			{
					ToBattleState();
			}
		}
	}

    bool AboveWater
    {
		get{
			return trans.position.y > MainConroller.Instance.water.position.y;
		}
    }
	
    /// <summary>
    /// Bumping anything not tagged Player turns the heading around; a yaw of 30 becomes -150.
    /// </summary>
    void OnCollisionEnter(Collision col)
    {
        if (col.collider != null && col.collider.tag != "Player")
        {
            target_rotation.eulerAngles = new Vector3(
                target_rotation.eulerAngles.x,
                target_rotation.eulerAngles.y - 180,
                target_rotation.eulerAngles.z);
        }
    }
    
	/// <summary>
	/// A half-second lunge. The factor (timer - 0.25) starts at +0.25 and passes zero at the
	/// midpoint, so the body moves forward at up to 5 units per second and then back about as far.
	/// </summary>
	IEnumerator transformAttack()
    {
        float stepDist = 20;
        float maxTimer = 0.5f;
        float timer = maxTimer;
		inSpecialDash = true;
        while (timer >= 0)
        {
            yield return null;
            timer -= Time.deltaTime;

			rb.MovePosition(trans.position + trans.forward * (timer - maxTimer / 2) * stepDist * Time.deltaTime);
        }

		inSpecialDash = false;
    }

    /// <summary>
    /// SetState restarts this timer, so the Idle and Walk states keep alternating until an
    /// aggressive or battle state stops it.
    /// </summary>
    IEnumerator cr_StateTimer()
    {
        yield return new WaitForSeconds(
            UnityEngine.Random.Range(min_state_time, max_state_time));

		if (state != States.NPCBattler) 
		{ // in battle appearence is different and we are not controlling this NPC
			SetState(UnityEngine.Random.value < mobility ? States.Walk : States.Idle);
		}
    }

    /// <summary>
    /// Ignored once dead. While the current task is WatchBattle, a battler cannot leave NPCBattler.
    /// </summary>
    void SetState(States val)
    {
		if (Dead) {
			return;
		}
		if (state == States.NPCBattler &&
			val != States.NPCBattler &&
			MainConroller.Instance.task_controller.current_task.action_req == TaskAction.WatchBattle) {
			  return; // dead or winner in battle, dont calm down -> keep you your eye on them
		}
		
        state = val;
        switch (val)
        {
            case States.Idle:
                Idle = true;
                Agrro = false;
                speed = 0;
                // Started by name so that StopCoroutine("cr_StateTimer") can stop it.
                StartCoroutine("cr_StateTimer");
                break;
            case States.Walk:
                Walk = true;
                Agrro = false;
                speed = walk_speed;
                SetRandomDirection();
                StartCoroutine("cr_StateTimer");
                break;
            case States.Agressive:
                Agrro = true;
                speed = dash_speed;
				target = PlayerController.Instance.playerNoseTip;
				StopCoroutine("cr_StateTimer");
                break;
			case States.Panic:
				Agrro = true;
				speed = dash_speed;
				SetRandomDirection();
				StopCoroutine("cr_StateTimer");
				break;
			case States.NPCBattler:
				Agrro = true;
				speed = dash_speed;
				StopCoroutine("cr_StateTimer");
				break;

		}
    }

    /// <summary>
    /// A coward flees in Panic at dash_speed on a random heading; any other creature chases the
    /// player's nose tip. The early return keeps the current target and heading.
    /// </summary>
    public void ToBattleState()
    {
        if (state == States.Panic || state == States.Agressive) return;

		SetState(coward ? States.Panic : States.Agressive);
    }

    public void ToSimpleState()
    {
        if (state == States.Idle || state == States.Walk ) return;

		SetState(States.Idle);
    }

    /// <summary>
    /// From here on, cr_CheckRange measures distances to the enemy's head, not to the player.
    /// </summary>
    public void ToNPCBattleState(NPCBehaviour enemy, NPCBattle battle, int side)
    {
		curBattle = battle;
        battleSide = side;
        target = enemy.head;
		SetState(States.NPCBattler);
    }

    public void TakeDamage(float damage)
    {
        if (Dead) return;

		// The clamp keeps hp between zero and its current value, so negative damage cannot heal.
		hp = Mathf.Clamp(hp - damage, 0, hp);

        var popup = MonoPull.Instance.Pop("Popup").GetComponent<InGamePopup>();
        popup.Show(head.position, Color.red, "-" + damage, 0);
		popup.transform.Translate(0f, 4f, -5f, head);
        if (Dead)
        {
			// Stops the range check, the state timer and the cooldown, so a dead creature cannot
			// attack again.
			StopAllCoroutines ();
			Singleton<AchievementsDataManager>.Instance.IncrementAchievmentById(6);
            Singleton<AchievementsDataManager>.Instance.IncrementAchievmentById(7);
			StartCoroutine ("cr_Die");
        }
        else
        {
			if(hit_snd != string.Empty) {
				Sounder.Instance.Play(hit_snd);
			}
            
			indicator.value = hp/max_hp;

            // A creature that is hit but survives turns hostile or flees.
            ToBattleState();
        }
    }
    /// <summary>
    /// Hurts the player, starts a lunge, and plays the attack sound if one is set.
    /// </summary>
    public void Attack()
    {
        Debug.Log("Attak "+gameObject.name+gameObject.GetInstanceID());
        player.TakeDamege(damage, this);
		StartCoroutine (transformAttack ());
        if (attack_snd != string.Empty)
        {
            Sounder.Instance.Play(attack_snd);
        }
    }
	/// <summary>
	/// When the current task is Save, the sequence ends right after OnDeath. The body is then
	/// neither tilted nor made kinematic, and OnDestroy is not raised.
	/// </summary>
	IEnumerator cr_Die()
	{
		indicator.value = 0;
        anim.Play("Death");
		indicator.Hide ();
		if (die_snd != string.Empty)
			Sounder.Instance.Play(die_snd);
		
		if (eatable_corpse) {
			enable_to_eat = true;
		}
		
		if(OnDeath != null) {OnDeath(this);}

		if (MainConroller.Instance.task_controller.current_task.action_req == TaskAction.Save)
		{
			yield break;
		}
        
		trans.eulerAngles = new Vector3(trans.eulerAngles.x, trans.eulerAngles.y, rotateOnDeath);
		float rotation_time = 3f;
		float cur_rotation_time = 0f;
		float death_time = 0f;
	    while(death_time < dead_timer)
	    {
	        // wait for dying animaton end
	        yield return null;
			death_time += Time.deltaTime;
			// A corpse more than one unit below water_level rises along its own up axis at 1 unit
			// per second.
			if (trans.position.y < water_level - 1f)
			{
					rb.MovePosition(trans.position + trans.up * Time.deltaTime);
			}
			if (cur_rotation_time < rotation_time)
			{
				cur_rotation_time += Time.deltaTime;
				trans.eulerAngles = new Vector3(trans.eulerAngles.x, trans.eulerAngles.y, cur_rotation_time/rotation_time*rotateOnDeath);
			}
	    }
	    while(DotReturnPullWhileNotEated)
	    {
	        // wait for eat animation end
	        yield return null;
	    }
	    // Physics stops moving the body before listeners handle OnDestroy.
	    rb.isKinematic = true;
		if(OnDestroy != null) OnDestroy(this);
	}
    /// <summary>
    /// Reading this at zero hp also calls anim.Stop() each time.
    /// </summary>
    public bool Dead
    {
        get
		{
			if (hp <= 0) {anim.Stop ();}
			return hp <= 0;
		}
        }

    /// <summary>
    /// Distance from the head to the player, without squaring.
    /// </summary>
    public float DistanceToPlayer
    {
        get
        {
            return Vector3.Distance(head.position, PlayerController.Instance.position);
        }
    }

    /// <summary>
    /// Checks are made every 0.6 seconds and only while Agrro is set, so attacks begin at most that
    /// often.
    /// </summary>
    IEnumerator cr_CheckRange()
    {
        WaitForSeconds wfs = new WaitForSeconds(0.6f);
        while (true)
        {
            if (Agrro)
            {
                float dist = 0f;
                if(state != States.NPCBattler)
                {
                    dist = DistanceToPlayer;
                }
                else
                {
                    dist = Vector3.Distance(head.position, target.position);
                }
                
                if(state == States.Agressive)
                {
                    AttackRange = dist < attack_range;
                    // isAttaked allows one hit per attack_cd. The player is attacked only while
                    // their colour state is not Hide.
                    if (AttackRange && !isAttaked && player.octopusColorChanger.CurState != ColorChanger.State.Hide)
                    {
                        isAttaked = true;
                        Attack();
                        StartCoroutine(cr_AttackCD());
                    }
                }
                
                if(state == States.NPCBattler)
                {
                    AttackRange = dist < attack_range;
                    if (AttackRange && !isAttaked)
                    {
                        isAttaked = true;
                        AttackNPC();
                        StartCoroutine(cr_AttackCD());
                    }
                }
                
                // Non-battlers calm down when out of range or when the player's colour becomes
                // Hide. Battlers never calm down here.
                if (dist > calm_down_distance || player.octopusColorChanger.CurState == ColorChanger.State.Hide)
                {
                    if(state != States.NPCBattler)
                    {
                        SetState(States.Idle);
                    }
                    
                }
            }
            yield return wfs;
        }
    }
    
    /// <summary>
    /// Lunges and damages the NPCBehaviour found on the target or one of its parents.
    /// </summary>
    void AttackNPC()
    {
        StartCoroutine (transformAttack ());
        target.GetComponentInParent<NPCBehaviour>().TakeDamageFromNPC(damage);
        if (attack_snd != string.Empty)
        {
            Sounder.Instance.Play(attack_snd);
        }
        // Reports progress to the battle while the enemy is at zero hp after this hit, also when
        // another creature killed it, so that this one takes the next live enemy.
        if(target.GetComponentInParent<NPCBehaviour>().hp <= 0)
        {
            curBattle.battleProgress(this, battleSide);
        }
    }
    
    /// <summary>
    /// Works like TakeDamage, but it grants no achievements and does not change state; at zero hp
    /// it also clears isQuest.
    /// </summary>
    void TakeDamageFromNPC(int damage)
    {
        if (Dead) return;

		hp = Mathf.Clamp(hp - damage, 0, hp);
        
        if (hp <= 0)
        {
            isQuest = false;
        }

        var popup = MonoPull.Instance.Pop("Popup").GetComponent<InGamePopup>();
        popup.Show(head.position, Color.red, "-" + damage, 0);
		popup.transform.Translate(0f, 4f, -5f, head);
        if (Dead)
        {
            StopAllCoroutines();
            StartCoroutine("cr_Die");
        }
        else
        {
            if (hit_snd != string.Empty)
            {
                Sounder.Instance.Play(hit_snd);
            }
            
            indicator.value = hp / max_hp;
        }

    }
    
    /// <summary>
    /// After attack_cd seconds, allows another hit and fires the AttackEnable trigger.
    /// </summary>
    IEnumerator cr_AttackCD()
	{
		yield return new WaitForSeconds (attack_cd);
		isAttaked = false;
		ActivateAttackTrigger();
	}
	
    /// <summary>
    /// Walk and Idle share the one Idle bool, so setting Walk to true makes Idle false.
    /// </summary>
    public bool Walk
    {
		get{
        return !anim.GetBool("Idle");}

		set
		{
			anim.SetBool ("Idle", !value);
		}
    }
    public bool Idle
    {
		get{
        return anim.GetBool("Idle");}

		set
		{
			anim.SetBool ("Idle", value);
		}
    }
    public bool Agrro
    {
		get{return anim.GetBool("Agrro");}

		set
		{
			anim.SetBool ("Agrro", value);
		}
    }
    bool AttackRange
    {
		get{return anim.GetBool("AttackRange");}

		set
		{
			anim.SetBool ("AttackRange", value);
		}
    }
    
    void ActivateAttackTrigger()
    {
        anim.SetTrigger("AttackEnable");
    }
    
    /// <summary>
    /// Returns Food once enable_to_eat is set; until then it returns the configured
    /// obj_interractable_type.
    /// </summary>
    public override InterractableType interractale_type
    {
        get
        {
            return enable_to_eat ? InterractableType.Food : obj_interractable_type ;
        }
    }
}
