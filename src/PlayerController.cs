/*
 * Runs the player character. Update reads the joystick and turns the transform, and FixedUpdate
 * moves the Rigidbody and drives the animator. Public methods perform jump, dash, attack, eat,
 * hide and ally actions. Init must be called first: it sets the static instance, derives speeds
 * from stored stat levels, builds a PlayerStats model whose change event feeds the UI indicators,
 * and starts endless coroutines for energy, hunger and water. Interactables in reach arrive
 * through the searcher callbacks into linked_ojects, which Attack, Eat and the button logic read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class PlayerController : MonoBehaviour
{
	/// <summary>
	/// Assigned only in Init, so Instance returns null until Init has run.
	/// </summary>
	static private PlayerController instance = null;									// синглтон

	#region Movement

	[Header ("Motion")]
	public float base_speed;																// основная скорость перемещения
	public float back_speed;																// скорость движения назад
	public float rotation_speed;															// скорость осмотра
	public float jump_speed;																// скорость броска
	public float jump_time;
	public float maxVelocityChange;
	/// <summary>
	/// World Y of the water surface: above it AboveWater is true, which blocks forward motion and
	/// makes a finished jump lead to Death.
	/// </summary>
	public float water_level;  

	private Vector2 joystic_value;															// текущее значение джойстика
	/// <summary>
	/// Signed: positive forward, negative backward and 0 when idle; cr_EnergyConsume reads it to
	/// decide whether energy may refill.
	/// </summary>
	private float motion_speed;																// текущая скорость
	private Transform trans;																// трансформ объекта
	/// <summary>
	/// While true, Motion returns at once so that cr_Jump alone moves the transform; it stays true
	/// after a jump that lands above water.
	/// </summary>
	private bool jumping = false;															// состояние прыжка
	private Rigidbody rb;																	// rigidBody тела
	/// <summary>
	/// Interactables in reach, kept free of duplicates by Interractable_Enter and
	/// Interractable_Exit; Attack takes the last enemy and Eat the first food.
	/// </summary>
	private List<IInterractable> linked_ojects;												// список объектов для взаимодействия

	#endregion

	#region Stats

	[Header ("Stats")]																		// группа настроек статов
	public float normal_energy_consume_time = 1;											// скорость расходования энергии во время плавания
	public float energy_refill_CD = 3;														// задержка до пополнения энергии во время покоя
	public float energy_refill_time = 0.1f;
	public float hunger_consume_time = 2;													// время расходования голода
	public float water_consume_time = 5;													// время обезвоживания
	public int out_of_food_damage = 5;														// урон при нулевом уровне голода
	public float damage = 5;																// наносимый урон
	public float ally_info_popup_delay = 15;												// через какое время после закрытого окна всплывет вновь
	public float hide_duration = 5;															// длительность действия маскировки
	public int attack_energy_price = 15;													// стоимость атаки в энергии
	public int dash_energy_price = 30;														// стоимость рывка в энергии
	public int hide_energy_price = 30;														// стоимость маскировки в энергии
	/// <summary>
	/// Scales forward speed only; cr_DashCD sets it to 2 for the dash and then restores it.
	/// </summary>
	public float speed_multipler = 1.0f;													// множитель скорости ходьбы
	private Dictionary<StatType, Indicator> indicators;										// индикаторы
	private PlayerStats stats;																// характеристики и состояние
	private bool ally_info_popup_enable = true;												// разрешено показывать информацию о возможности взять напарника
	private Ally found_ally;																// напарник, для которого показана кнопка
	#endregion

	#region Actions

	/// <summary>
	/// Raised when the player hits an enemy, and also from TakeDamege with the NPC that dealt the
	/// damage.
	/// </summary>
	public event Action<NPCBehaviour> OnAttackEnemy;										// вызывается при атаке противника

	#endregion

	#region Prefabs

	public UnityEngine.Transform playerNoseTip;

	#endregion

	#region UI

	[Header ("UI")]
	public Image btn_eat_image;
	public Image btn_ally_image;
	public Indicator hp_indicator;
	public Indicator enrg_indicator;
	public Indicator hunger_indicator;
	public Indicator water_indicator;
	public CD_Button jump_button;
	public CD_Button attack_button;
	public CD_Button dash_button;
	public CD_Button hide_button;
	public Sprite drink_spr;
	public Sprite eat_spr;
	public Sprite ally_spr;
	public Sprite baby_spr;
	public DamagePopup damage_popup;
	/// <summary>
	/// Its value times base_speed is the vertical speed in Motion; positive values move up and are
	/// cut to zero at or above water_level.
	/// </summary>
	public HeigthSlider heigth_slider;

	#endregion

	#region Abilites

	[Header("Abilites")]
	public float jump_cd;
	/// <summary>
	/// Besides the button cooldown, this sets how long the rage color lasts: twice this value after
	/// hitting, or being hit by, an NPC.
	/// </summary>
	public float attack_cd;
	public float dash_cd;
	public float hide_cd;
	public int jump_energy_price;

	#endregion

	#region Curves

	[Header("Aux Objects")]
	public Transform jump_target;
	/// <summary>
	/// Sampled with normalised jump time: GetPosition is applied as a local-space velocity and
	/// GetRotation as an offset from the starting angles; its Time is the jump length in seconds.
	/// </summary>
	public TransformCurves jump_curves;

	#endregion

	#region InterractableSearcher

	public InterractableSercher inter_serch;
	new public Camera camera;

	#endregion

	#region Animation

	public Animator anim;

	#endregion

	#region Stat Box

	public StatisticBox statBox;

	#endregion

	#region Color Changer

	public ColorChanger octopusColorChanger;

	#endregion

	#region Sound Fields

	[Header("Sounds")]
	public AudioSource step_snd;
	public AudioClip attack_snd;
	public AudioClip eat_snd;
	public AudioClip drink_snd;

	#endregion

	public static PlayerController Instance { get { return instance; } }

	#region Init Controller

	/// <summary>
	/// Must run before the first Update and FixedUpdate, which use the trans and stats assigned
	/// here.
	/// </summary>
	public void Init()
	{
		instance = this;

		damage = StaticData.GetStatValue(StatType.attack);
		// Forward speed gains 3% of 25 per energy level: level 10 gives 25 + 25 * 10 * 0.03 =
		// 32.5.
		base_speed = 25 + 25 * StaticData.StatLevels[StatType.energy] * 0.03f;
		// Backward speed gains half of 5 per energy level: level 10 gives 5 + 5 * 10 * 0.5 = 30.
		back_speed = 5 + 5 * StaticData.StatLevels[StatType.energy] * 0.5f;

		trans = transform;
		rb = GetComponent<Rigidbody>();
		linked_ojects = new List<IInterractable>();

		indicators = new Dictionary<StatType, Indicator>();
		indicators.Add(StatType.health, hp_indicator);
		indicators.Add(StatType.energy, enrg_indicator);
        indicators.Add(StatType.hunger, hunger_indicator);
		indicators.Add(StatType.water, water_indicator);

		// Every stat starts full, because PlayerStats sets each current value equal to its max.
		stats = new PlayerStats(
			StaticData.GetStatValue(StatType.health),
			StaticData.GetStatValue(StatType.energy),
			StaticData.GetStatValue(StatType.hunger),
			StaticData.GetStatValue(StatType.water),
			StaticData.GetStatValue(StatType.attack)
		);

		// The constructor raised no event, so the indicators get no call for the starting values;
		// only later changes reach UpdateIndicator.
		stats.OnValueChanged += UpdateIndicator;

		inter_serch.Init(Interractable_Enter, Interractable_Exit);

		StartCoroutine("cr_EnergyConsume");
		StartCoroutine("cr_HungerConsume");
		StartCoroutine("cr_WaterConsume");

		jump_button.Init(jump_cd);
		attack_button.Init(attack_cd);
		dash_button.Init(dash_cd);
		hide_button.Init(hide_cd);

		// An NPC that dies leaving an edible corpse may already be in reach; EatableFound shows
		// the eat button only if it is in linked_ojects, is a Food and can be eaten.
		MainConroller.Instance.spawn_controller.OnDeath += (obj) => 
		{ 
			if (obj.eatable_corpse) 
				EatableFound(obj); 
		};
	}

	/// <summary>
	/// Leaves the button unchanged unless the sender is an edible Food in reach; FoodEndless and
	/// FoodSingle get the eat sprite, and every other food type gets the drink sprite.
	/// </summary>
	private void EatableFound(IInterractable sender)
	{
		if (!linked_ojects.Contains(sender)) return;
		if (!(sender is Food)) return;
		if (!(sender as Food).enable_to_eat) return;

		FoodType type = (sender as Food).TypeOfFood;
		btn_eat_image.sprite = type == FoodType.FoodEndless || type == FoodType.FoodSingle ? eat_spr : drink_spr;
		btn_eat_image.gameObject.SetActive(true);
	}

	#endregion

	#region Properties

	public Vector3 position { get { return trans.position; } }
	public PlayerStats Stats { get { return stats; } }

	#endregion

	#region Jump

	/// <summary>
	/// No energy check happens here; the indexer clamps the result at 0.
	/// </summary>
	public void Dash()
	{
		stats[StatType.energy] -= dash_energy_price;
		StartCoroutine("cr_DashCD");
	}

	/// <summary>
	/// Doubles forward speed and animator speed for dash_cd seconds, then puts back the values
	/// saved before the change.
	/// </summary>
	IEnumerator cr_DashCD()
	{
		float tmp_speed_mul = speed_multipler;
		speed_multipler = 2;
		
		float speedAnim = anim.speed;
		anim.speed *= speed_multipler;
		
		yield return new WaitForSeconds(dash_cd);
			
		speed_multipler = tmp_speed_mul;
		anim.speed = speedAnim;
	}

	/// <summary>
	/// Allowed only from 2.5 units below the surface up to the surface itself: with water_level 0,
	/// that is y from -2.5 to 0 inclusive.
	/// </summary>
	public void Jump()
	{
		if (position.y >= water_level - 2.5f && !AboveWater)
		{
			Sounder.Instance.Play(drink_snd.name);
			StartCoroutine("cr_Jump");
		}
	}

	IEnumerator cr_Jump()
	{
		// Energy is charged once at the start and clamped at 0, like every stat change.
		stats[StatType.energy] -= jump_energy_price;

		Vector3 tmp_vel = rb.velocity;
		jumping = true;
		float t = 0;
		Vector3 start_rotation = trans.eulerAngles;
		while (t < jump_curves.Time)
		{
			yield return null;
			t += Time.deltaTime;
			trans.Translate(jump_curves.GetPosition(t / jump_curves.Time) * Time.deltaTime);
			trans.eulerAngles = start_rotation + jump_curves.GetRotation(t / jump_curves.Time);
		}
		trans.eulerAngles = start_rotation;

		// Landing above water schedules Death two seconds later and leaves jumping true, so Motion
		// stays off until then.
		if (AboveWater)
		{ 
			Invoke("Death", 2);
		}
		else
		{
			jumping = false;
		}
	}

	#endregion

	#region Attack

	/// <summary>
	/// The animation, sound and energy cost happen even with no enemy in reach; the damage, rage
	/// color and OnAttackEnemy happen only when one is in reach.
	/// </summary>
	public void Attack()
	{
		// FindLast gives the most recently added enemy, or null when there is none; the cast
		// requires any Enemy-typed entry to be an NPCBehaviour.
		NPCBehaviour target = (NPCBehaviour)linked_ojects.FindLast(x => x.interractale_type == InterractableType.Enemy);
		
		anim.SetTrigger("Attack");
		Sounder.Instance.Play(attack_snd.name);
		
		stats[StatType.energy] -= attack_energy_price;

		if (target == null) return;

		target.TakeDamage(damage);

		octopusColorChanger.BlockStateForTime(ColorChanger.State.Rage, attack_cd * 2);
		if (OnAttackEnemy != null)
			OnAttackEnemy(target);
	}

	#endregion

	#region Eating

	/// <summary>
	/// Uses only the first food in reach and adds each of its stat values through AddValue, so
	/// results clamp at max; with no food in reach nothing happens, not even the animation.
	/// </summary>
	public void Eat()
	{
		var victims = linked_ojects.Where(x => x.interractale_type == InterractableType.Food).ToArray();
		if (victims == null || victims.Length == 0) return;

		var eated_food = victims[0] as Food;

        foreach (var food in eated_food.values ) {
            stats.AddValue (food.type, food.value);
        }
        switch ( eated_food.TypeOfFood ) {
	        case FoodType.WaterSingle:
		        Sounder.Instance.Play ( drink_snd.name );
		        break;
	        case FoodType.WaterEndless:
		        Sounder.Instance.Play ( drink_snd.name );
		        break;
	        // Only single-use food is consumed and dropped from reach, so it cannot be eaten
	        // again; water and endless food stay.
	        case FoodType.FoodSingle:
		        eated_food.Eated ();
		        Singleton<AchievementsDataManager>.Instance.IncrementAchievmentById ( 8 );
		        linked_ojects.Remove ( eated_food );
		        Sounder.Instance.Play ( eat_snd.name );
		        break;
	        case FoodType.FoodEndless:
		        Sounder.Instance.Play ( eat_snd.name );
		        break;
	        default:
		        break;
        }

		anim.SetTrigger("Eat");
		
		// Endless food stays in reach, so the button stays on while anything edible is left.
		btn_eat_image.gameObject.SetActive(linked_ojects.Any(x => x.interractale_type == InterractableType.Food));
	}

	#endregion

	#region Hide

	/// <summary>
	/// While the Hide color state holds, cr_EnergyConsume keeps resetting the refill delay, so
	/// energy does not refill.
	/// </summary>
	public void Hide()
	{
		octopusColorChanger.BlockStateForTime( ColorChanger.State.Hide, hide_duration);
		stats[StatType.energy] -= hide_energy_price;
	}

	#endregion

	#region Ally

	/// <summary>
	/// An ally outside the herd offers recruiting and an adult herd member offers breeding; either
	/// shows the ally button and stores found_ally when the level allows, and otherwise a
	/// level-requirement popup appears. Herd children are ignored.
	/// </summary>
	private void AllyFound(Ally ally)
	{
		Debug.Log("Call ally found");
		if (ally.ally && ally.child_flag) return;
		if (!ally.ally)
		{
			if (StaticData.ally_info.AllyAllowed)
			{
				Debug.Log("Add to pod should show");
				btn_ally_image.sprite = ally_spr;
				btn_ally_image.GetComponentInChildren<Text>().text = "Add to pod";
				btn_ally_image.gameObject.SetActive(true);
				found_ally = ally;
			}
			else
			{
				// cr_AllyPopupInfoTimer clears this flag for ally_info_popup_delay seconds, so the
				// popup shows at most once per that period.
				if (!ally_info_popup_enable) return;
				MainConroller.Instance.popup.Show(string.Format("You must be at lest level {0} to get a new ally", StaticData.ally_info.NextAllyLevel));
				StartCoroutine("cr_AllyPopupInfoTimer");
			}
		}
		else
		{
			if (StaticData.ally_info.ChildAllowed)
			{
				btn_ally_image.sprite = baby_spr;
				btn_ally_image.GetComponentInChildren<Text>().text = "Make baby";
				btn_ally_image.gameObject.SetActive(true);
				found_ally = ally;
			}
			else
			{
				if (!ally_info_popup_enable) return;
				MainConroller.Instance.popup.Show(string.Format("You must be at lest level {0} to breed", StaticData.ally_info.NextChildLevel));                
				StartCoroutine("cr_AllyPopupInfoTimer");
			}
		}
	}

	/// <summary>
	/// Acts on the ally that AllyFound last showed the button for.
	/// </summary>
	public void AddAlly()
	{
		var ally = found_ally;
		// found_ally decides the branch: an ally outside the herd joins it, and one already in the
		// herd breeds.
		if (!ally.ally)
		{
			ally.AddToHerd();
			StaticData.ally_info.AllyCount++;
			statBox.AddToHerd();
		}
		else
		{
			MakeBaby(ally);
			StaticData.ally_info.ChildCount++;
			statBox.AddToBreed();
		}

		btn_ally_image.gameObject.SetActive(false);
	}

	/// <summary>
	/// Spawns a half-scale copy of the ally's prefab 5 units along world X from the player, under
	/// the ally's parent, and adds it to the herd with child_flag set so that AllyFound ignores it.
	/// </summary>
	public Ally MakeBaby(Ally ally)
	{
		ally.MakeBaby();

		GameObject baby = GameObject.Instantiate(ally.prefab);
		baby.transform.position = position + Vector3.right * 5;
		baby.transform.SetParent(ally.transform.parent);
		baby.transform.localScale = baby.transform.localScale * 0.5f;
		baby.name = "Child";

		var baby_script = baby.GetComponent<Ally>();
		baby_script.AddToHerd();
		baby_script.child_flag = true;

		statBox.AddToBreed();

		return baby_script;
	}

	#endregion

	#region Physics

	void FixedUpdate()
	{
		Motion();
		SetMotionAnimation();
	}

	private void SetMotionAnimation()
	{
		// Move is set on every physics step except while layer 0 is in the Attack or Eat state.
		if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack") && !anim.GetCurrentAnimatorStateInfo(0).IsName("Eat"))
			anim.SetTrigger("Move");
	}

	/// <summary>
	/// Forward speed needs a positive vertical axis and the player not above water; backward
	/// movement uses back_speed with no surface check; vertical speed comes from the slider.
	/// </summary>
	private void Motion()
	{
		if (jumping) return;

		float torque_sign = joystic_value.y;
		float height_sign = 0;
		float koefficient = Mathf.Clamp((float)stats[StatType.energy] / stats.GetMaxValue(StatType.energy), 0.3f, 1);
		koefficient = 1;
		motion_speed = 0;

		// Full forward stick with base_speed 32.5 gives 32.5 units per second, or 65 during a
		// dash.
		if (torque_sign > 0 && !AboveWater)
			motion_speed = torque_sign * base_speed * speed_multipler * koefficient;

		if (torque_sign < 0)
			motion_speed = torque_sign * back_speed * koefficient;

		height_sign = base_speed * heigth_slider.value * koefficient;

		if (height_sign > 0)
		{
			if (position.y >= water_level)
				height_sign = 0;
		}

		step_snd.mute = (motion_speed == 0);

		rb.MovePosition(position + trans.forward * motion_speed * Time.fixedDeltaTime + trans.up * Time.fixedDeltaTime * height_sign);
		// Speed is the forward ratio clamped to 0.3..2: idle and backward movement read 0.3, and a
		// full-stick dash reads 2.
		anim.SetFloat("Speed", Mathf.Clamp(motion_speed / base_speed, 0.3f, 2f));
	}

	/// <summary>
	/// The turn rate is recomputed each frame from the energy level: level 10 gives 10 * 0.25 + 60
	/// = 62.5 degrees per second at full stick.
	/// </summary>
	private void Rotation()
	{
		float direction = joystic_value.x;
		rotation_speed = StaticData.StatLevels[StatType.energy] * 0.25f + 60;

		if (direction != 0)
			trans.Rotate(0, rotation_speed * direction * Time.deltaTime, 0);
	}

	#endregion

	#region Stats

	public bool AboveWater { get { return position.y > water_level; } }
	public bool OnSurface { get { return position.y >= water_level - 0.5f; } }

	#endregion

	#region Updates

	void Update()
	{
		joystic_value.Set(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));
		Rotation();
	}

	#endregion

	#region Father and Son 

	void Interractable_Enter(IInterractable interractable)
	{
		Debug.Log("Interactable Enter called in PlayerControlled. interractable = " + interractable.interractale_type.ToString());
		if (!linked_ojects.Contains(interractable))
			linked_ojects.Add(interractable);

		if (interractable.interractale_type == InterractableType.Food)
			EatableFound(interractable);

		if (interractable.interractale_type == InterractableType.Ally)
			AllyFound(interractable as Ally);
	}

	void Interractable_Exit(IInterractable interractable)
	{
		if (linked_ojects.Contains(interractable))
			linked_ojects.Remove(interractable);

		if (interractable.interractale_type == InterractableType.Food)
			if (linked_ojects.FindAll(x => x.interractale_type == InterractableType.Food).Count == 0)
				btn_eat_image.gameObject.SetActive(false);

		if (interractable.interractale_type == InterractableType.Ally)
			if (linked_ojects.FindAll(x => x.interractale_type == InterractableType.Ally).Count == 0)
				btn_ally_image.gameObject.SetActive(false);
	}

	IEnumerator cr_AllyPopupInfoTimer()
	{
		ally_info_popup_enable = false;
		yield return new WaitForSeconds(ally_info_popup_delay);
		ally_info_popup_enable = true;
	}

	#endregion

	#region Stat Update

	/// <summary>
	/// Sends the fraction of max, so 30 of 120 gives 0.25; attack has no entry in indicators, hence
	/// the early return.
	/// </summary>
	void UpdateIndicator(StatType type, int val)
	{
		if (type == StatType.attack) return;
		indicators[type].Value = (float)val / stats.GetMaxValue(type);
	}

	#endregion

	#region Coroutines

	/// <summary>
	/// Each frame, refills energy while the player rests and sets whether the dash, attack and hide
	/// buttons are interactable.
	/// </summary>
	IEnumerator cr_EnergyConsume()
	{
		float refillTimer = 0;
		float t = 0;
		// t is reset only when a point is added, so it keeps growing during activity and the first
		// refill after the idle delay fires at once.
		Action refill = () =>
		{
			if (t > energy_refill_time)
			{
				stats.Incriment(StatType.energy);
				t = 0;
			}
		};
		Action consume = () =>
		{
			if (t > normal_energy_consume_time / (Mathf.Abs(motion_speed) / base_speed))
			{
				stats.Decriment(StatType.energy);
				t = 0;
			}
		};

		while (true)
		{
			yield return null;
			t += Time.deltaTime;
			// refillTimer counts rest time and resets on forward motion, during the attack
			// cooldown or while hidden; backward motion neither resets it nor allows a refill.
			// With energy_refill_CD 3 and energy_refill_time 0.1, energy gains about one point per
			// 0.1 s after 3 rested seconds.
			refillTimer += Time.deltaTime;

			//energy consume
			if (motion_speed > 0 || !attack_button.isReady || octopusColorChanger.CurState == ColorChanger.State.Hide)
				refillTimer = 0;
			else if (motion_speed == 0 && refillTimer > energy_refill_CD)
				refill();

			// Buttons are re-enabled every frame from current energy (and hunger, for the dash) and
			// cooldown state.
			dash_button.button.interactable = stats[StatType.energy] >= dash_energy_price && stats[StatType.hunger] > 0 && dash_button.isReady;
			attack_button.button.interactable = stats.GetCurrentValue(StatType.energy) >= attack_energy_price && attack_button.isReady;
			hide_button.button.interactable = stats.GetCurrentValue(StatType.energy) >= hide_energy_price && hide_button.isReady;
		}
	}

	/// <summary>
	/// Every hunger_consume_time seconds: at zero hunger, health loses 1 plus out_of_food_damage
	/// and the bar panics. Otherwise hunger drops by one and, if it is still 50 or more, health
	/// regains 1% of max, truncated (a max of 250 gives 2).
	/// </summary>
	IEnumerator cr_HungerConsume()
	{
		// Created once, so a later change to hunger_consume_time does not change the interval.
		WaitForSeconds wfs = new WaitForSeconds(hunger_consume_time);

		while (true)
		{
			yield return wfs;

			if (stats.GetCurrentValue(StatType.hunger) == 0)
			{
				stats.AddValue(StatType.health, -1);
				TakeDamege(out_of_food_damage);
				indicators[StatType.hunger].Panic = true;
				damage_popup.Show();
			}
			else
			{
				stats.Decriment(StatType.hunger);

				if (stats[StatType.hunger] >= 50)
					stats.AddValue(StatType.health, (int)(stats.GetMaxValue(StatType.health) / 100f));

				indicators[StatType.hunger].Panic = false;
			}
		}
	}

	IEnumerator cr_WaterConsume()
	{
		WaitForSeconds wfs_underwater = new WaitForSeconds(water_consume_time);
		WaitForSeconds wfs_surface = new WaitForSeconds(0.1f);

		while (true)
		{
			// Surface and low-water state are sampled before the wait, so the update after it uses
			// values from the start of the interval.
			bool surface = OnSurface;
			bool low = stats.GetCurrentValue(StatType.water) < 20;
			yield return surface ? wfs_surface : wfs_underwater;

			indicators[StatType.water].Panic = low;

			if (low) damage_popup.Show();

			// At the surface, water rises one point per 0.1 s; below it, water falls one point per
			// water_consume_time.
			if (surface)
				stats.Incriment(StatType.water);
			else
				stats.Decriment(StatType.water);

			// At zero water, every tick deals 1 damage, repeating until water rises.
			if (stats[StatType.water] == 0)
			{
				TakeDamege(1);
			}
		}
	}

	#endregion

	/// <summary>
	/// The max is raised first because the indexer clamps the new current value against it.
	/// </summary>
	public void StatIncreased(StatType s_type)
	{
		stats.SetMaxValue(s_type, StaticData.GetStatValue(s_type));
		stats[s_type] = StaticData.GetStatValue(s_type);
	}

	/// <summary>
	/// Damage from an NPC holds the rage color for 2 * attack_cd and raises OnAttackEnemy with that
	/// NPC; damage with no source switches to Panic below 40 health. Calling Death does not end the
	/// method, so the popup still shows.
	/// </summary>
	public void TakeDamege(int dmg, NPCBehaviour sender = null)
	{
		stats[StatType.health] -= dmg;

		if (sender != null)
			octopusColorChanger.BlockStateForTime( ColorChanger.State.Rage, attack_cd * 2);
		else if (stats[StatType.health] < 40)
			octopusColorChanger.SetState(ColorChanger.State.Panic);

		if (stats[StatType.health] <= 0)
			Death();

		damage_popup.Show();

		if (sender != null && OnAttackEnemy != null) OnAttackEnemy(sender);
	}

	void Death()
    {
        step_snd.mute = true;
		Singleton<AchievementsDataManager>.Instance.IncrementAchievmentById(5);
		MainConroller.Instance.lose_screen.SetActive(true);
		MainConroller.Instance.Pause();

		GMHZ_Show.Instance.ShowNow();
    }
}






#region Player Stat

/// <summary>
/// Holds a current and a max value per stat; every current-value writer clamps to 0..max and raises
/// OnValueChanged with the stored value.
/// </summary>
public class PlayerStats
{
	public event Action<StatType, int> OnValueChanged;
	Dictionary<StatType, int> current_values, max_values;

	#region Creator
	public PlayerStats(int max_hp, int max_en, int max_hunger, int max_water, int max_attack)
	{
		max_values = new Dictionary<StatType, int>();
		current_values = new Dictionary<StatType, int>();

		max_values.Add(StatType.health, max_hp);
		max_values.Add(StatType.energy, max_en);
		max_values.Add(StatType.hunger, max_hunger);
		max_values.Add(StatType.water, max_water);
		max_values.Add(StatType.attack, max_attack);

		current_values.Add(StatType.health, max_hp);
		current_values.Add(StatType.energy, max_en);
		current_values.Add(StatType.hunger, max_hunger);
		current_values.Add(StatType.water, max_water);
		current_values.Add(StatType.attack, max_attack);
	}

	public PlayerStats(Dictionary<StatType, int> values)
	{
		max_values = new Dictionary<StatType, int>();
		current_values = new Dictionary<StatType, int>();

		foreach (var x in values)
		{
			current_values.Add(x.Key, x.Value);
			max_values.Add(x.Key, x.Value);
		}
	}
	#endregion

	public int this[StatType type]
	{
		get { return current_values[type]; }
		set
		{
			// Setting energy to -10 stores 0, and setting 150 with a max of 100 stores 100.
			int val = Mathf.Clamp(value, 0, max_values[type]);
			current_values[type] = val;

			if (OnValueChanged != null)
				OnValueChanged(type, val);
		}
	}

	public int GetMaxValue(StatType type) { return max_values[type]; }
	public int GetCurrentValue(StatType type) { return current_values[type]; }
	/// <summary>
	/// Leaves the current value as it is, even if it is above the new max, and raises no event.
	/// </summary>
	public void SetMaxValue(StatType type, int value) { max_values[type] = value; }
	public void SetCurrentValue(StatType type, int value)
	{
		value = Mathf.Clamp(value, 0, max_values[type]);
		current_values[type] = value;

		if (OnValueChanged != null)
			OnValueChanged(type, value);
	}

	public void AddValue(StatType type, int value)
	{
		// With current 90 and max 100, adding 25 stores 100 and adding -95 stores 0.
		value = Mathf.Clamp(current_values[type] + value, 0, max_values[type]);
		current_values[type] = value;

		if (OnValueChanged != null)
			OnValueChanged(type, value);
	}

	public void Incriment(StatType type)
	{
		current_values[type] = Mathf.Clamp(current_values[type] + 1, 0, max_values[type]);
		if (OnValueChanged != null)
			OnValueChanged(type, current_values[type]);
	}

	public void Decriment(StatType type)
	{
		current_values[type] = Mathf.Clamp(current_values[type] - 1, 0, max_values[type]);
		if (OnValueChanged != null)
			OnValueChanged(type, current_values[type]);
	}
}

#endregion
