/*
 * Moves the player's CharacterController from axis input and turns it toward the mouse on the
 * ground plane. Attack, dash and pick-up each run as an endless coroutine started in Awake that
 * waits for its button. The coroutines set the attack and dash timers, and Update counts them down
 * and slows movement while the attack cooldown runs. Update also scales the sword and its damage
 * zone by range and drives the health UI, including a damage flash that OnDamage raises and Update
 * fades. While timeScale is 0, Update only pauses the step sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class PlayerController : MonoBehaviour
{
    [HideInInspector]
    public bool secondPhase;
    public float speed;
    float currentSpeed;
    public float damage;
    public float attackSpeed;
    /// <summary>
    /// Seconds of attack cooldown left. Attack_C sets it to 1 / attackSpeed, so attackSpeed 2 gives
    /// 0.5 s.
    /// </summary>
    float _attackTimer;
    public bool dash;
    /// <summary>
    /// Seconds left in the current dash. Dash_C sets it to 0.5.
    /// </summary>
    float _dashTimer;
    /// <summary>
    /// Dash direction captured when a dash starts. It is kept after the dash, but a zero timer
    /// cancels it in Move.
    /// </summary>
    Vector3 _dashAxis = Vector3.zero;
    /// <summary>
    /// Scales the sword, the damage zone, the damageBack radius and the ranged slash.
    /// </summary>
    public float range = 1;
    public bool damageBack;
    public bool rangedSlash;
    /// <summary>
    /// Set in every Awake, so the last PlayerController to wake is the one SwordTrigger reports
    /// hits to.
    /// </summary>
    public static PlayerController Instance;

    public Image hpHelper;
    public Image hpView;
    public Image hpBar;
    public HealthController healthController;
    public GameObject cantPickUpTip;

    public Animator animator;
    public Animator swordAnimator;
    public GameObject sword;
    public SwordTrigger swordTrigger;
    public Transform damageZone;

    public GameObject slashObject;

    public AudioSource stepsSource;
    public AudioSource effectsSource;
    CharacterController _cc;

    public MusicController musicController;

    public Vector2 playField;
    void Awake()
    {
        Instance = this;
        _cc = GetComponent<CharacterController>();
        healthController.onDamage.AddListener(OnDamage);
        // These loops never end, so they live as long as this component runs them.
        StartCoroutine(Attack_C());
        StartCoroutine(Dash_C());
        StartCoroutine(PickUp_C());
    }
    void Update()
    {
        if(Time.timeScale == 0)
        {
            stepsSource.Pause();
            return;
        }
        // The dash timer counts down to 0 and never goes negative. The Move call at the end of
        // Update scales the dash push by it, so a dash starts strong and fades out linearly.
        _dashTimer = _dashTimer - Time.deltaTime > 0 ? _dashTimer - Time.deltaTime : 0;
        // Unlike the dash timer, this can end slightly below zero. Attack_C's <= 0 check accepts
        // that.
        _attackTimer -= _attackTimer > 0 ? Time.deltaTime : 0;

        // Movement runs at 80% of speed while the attack cooldown is running.
        float currentAttackMultiplier = _attackTimer > 0 ? 0.8f : 1;

        if(healthController.Health / healthController.maxHealth < 0.45f)
        {
            // Alpha rises linearly from 0 at 45% health to 1 at zero health. For example, health
            // 20 of 100 gives 1 - 20/45 ≈ 0.56.
            hpHelper.color = new Color(hpHelper.color.r, hpHelper.color.g, hpHelper.color.b, (1 - (healthController.Health / (healthController.maxHealth * 0.45f))));
        }
        else 
        {
            hpHelper.color = Color.clear;
        }
        // The clamp keeps the bar within 0..1 if health goes below zero or above max.
        hpBar.fillAmount = Mathf.Clamp(healthController.Health / healthController.maxHealth, 0, 1);
        // The flash loses a quarter of its alpha per second, so a full flash fades in 4 s. The
        // last step can leave alpha slightly below zero.
        float fade = hpView.color.a > 0 ? Time.deltaTime / 4f : 0;
        hpView.color = new Color(hpView.color.r, hpView.color.g, hpView.color.b, hpView.color.a - fade);
        // The sword keeps its horizontal flip sign while taking the range scale. For example, x -1
        // with range 1.5 gives (-1.5, 1.5, 1).
        float sign = Mathf.Sign(sword.transform.localScale.x);
        sword.transform.localScale = new Vector3(sign * range, range, 1);
        damageZone.transform.localScale = new Vector3(range, range, 1);
        // The zone's centre sits at (1 + range) / 2. Range 1 gives 1 and range 3 gives 2, so the
        // zone moves outward by half its growth.
        damageZone.transform.localPosition = new Vector3(damageZone.transform.localPosition.x, (1 + range) / 2f, damageZone.transform.localPosition.z);

        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");
        // Fixing y at 1 before normalizing keeps horizontal speed below full. Full right gives x ≈
        // 0.707, and a full diagonal gives a length of about 0.816.
        Vector3 direction = Vector3.Normalize(new Vector3(horizontal, 1, vertical));
        Vector3 moveAxis = new Vector3(direction.x, 0, direction.z);
        float moveSpeed = speed * currentAttackMultiplier;
        // currentSpeed only drives the animation and step sound. Movement uses moveSpeed and the
        // axis values.
        if (Input.GetButton("Horizontal") || Input.GetButton("Vertical"))
        {
            currentSpeed = moveSpeed;
            stepsSource.UnPause();
        }
        else
        {
            currentSpeed = 0;
            stepsSource.Pause();
        }


        animator.SetFloat("Speed", currentSpeed);

        SetLookRotation();
        // The dash adds _dashAxis * timer * speed * 2 and ignores the attack slowdown. At the
        // start, timer 0.5 makes it speed * |_dashAxis|, and it falls to 0 over 0.5 s.
        _cc.Move(moveAxis * Time.deltaTime * moveSpeed + _dashAxis * _dashTimer * Time.deltaTime * speed * 2);
    }
    /// <summary>
    /// With damageBack, each non-null enemy within 2.5 + range takes 5 damage. The flash then gains
    /// alpha equal to the missing health fraction, clamped to 0.175..1. For example, 80% health
    /// adds 0.2, and 95% health adds 0.175.
    /// </summary>
    public void OnDamage()
    {
        if (damageBack)
        {
            foreach (var mob in Enemy.activeEnemys)
            {
                if (mob != null && Vector3.Distance(mob.transform.position, transform.position) < (2.5f + range))
                {
                    mob.healthController.TakeDamage(5, healthController.damagerType);
                }
            }
        }
        hpView.color = new Color(hpView.color.r, hpView.color.g, hpView.color.b, hpView.color.a + Mathf.Clamp(1 - (healthController.Health / healthController.maxHealth), 0.175f, 1));
    
    }
    /// <summary>
    /// Holding Attack swings again each time the cooldown ends, unless the game is paused. Clearing
    /// the sword first lets each collider be hit once per swing. Flipping Side alternates the swing
    /// direction.
    /// </summary>
    public IEnumerator Attack_C()
    {
        while (true)
        {
            yield return new WaitUntil(() => Input.GetButton("Attack") && _attackTimer <= 0 && Time.timeScale != 0);
            swordTrigger.ClearSword();

            if (rangedSlash)
            {
                Vector3 rotEuler = transform.rotation.eulerAngles;
                // Only the tilt around x is dropped, so the slash keeps the player's other
                // rotation.
                rotEuler.x = 0;
               
                Quaternion rotation = Quaternion.Euler(rotEuler);
                // The slash spawns one unit ahead of the player along its forward axis.
                Projectile.SpawnProjectile(slashObject, (transform.position + transform.forward), rotation, damage, 10, healthController.damagerType, range);
            }

            _attackTimer = 1 / attackSpeed;
            swordAnimator.SetBool("Side", !swordAnimator.GetBool("Side"));
            swordAnimator.SetFloat("AttackSpeed", attackSpeed);
            swordAnimator.SetTrigger("Attack");
        }
    }
    /// <summary>
    /// Colliders without a HealthController are ignored.
    /// </summary>
    public void TryDamage(Collider collider)
    {
        if (collider.TryGetComponent(out HealthController hp))
        {
            hp.TakeDamage(damage, healthController.damagerType);
        }
    }
    public IEnumerator Dash_C()
    {
        while (true)
        {
            
            // GetButtonDown means holding the button starts only one dash. A new dash needs the
            // previous one finished and dash enabled.
            yield return new WaitUntil(() => Input.GetButtonDown("Dash") && _dashTimer <= 0 && Time.timeScale != 0 && dash);

            float horizontal = Input.GetAxis("Horizontal");
            float vertical = Input.GetAxis("Vertical");
            Vector3 direction = Vector3.Normalize(new Vector3(horizontal, 1, vertical));
            // With no input, the axis is zero and the dash moves nothing, but it still uses the
            // 0.5 s timer.
            _dashAxis = new Vector3(direction.x, 0, direction.z);
            _dashTimer = 0.5f;
        }
    }
    public IEnumerator PickUp_C()
    {
        while (true)
        {
            // This loop does not check timeScale, unlike the attack and dash loops.
            yield return new WaitUntil(() => Input.GetButtonDown("PickUp"));
            Item item = Item.GetNearestItem();
            if (item != null)
            {
                item.PickUp();
                effectsSource.Play();
            }

            // Waiting for release makes each press one pick-up attempt.
            yield return new WaitUntil(() => Input.GetButtonUp("PickUp"));
        }
    }
    public void SetLookRotation()
    {
        Vector3 worldMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        worldMousePos.y = 0;
        Vector3 playerPos = transform.position;
        playerPos.y = 0;
        Vector3 lookDir = (worldMousePos - playerPos).normalized;
        // The -90 offset turns the angle from the x axis into an angle from z. A mouse straight
        // along +z gives 0, and one along +x gives -90.
        float lookAngle = Mathf.Atan2(lookDir.z, lookDir.x) * Mathf.Rad2Deg - 90;

        transform.rotation = Quaternion.Euler(90, 0, lookAngle);
    }
    public void Death()
    {
        // Unscaled time lets the death animation play even if timeScale is 0.
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        animator.SetTrigger("Dead");
        musicController.stop = true;
        hpBar.fillAmount = 0;
        GetComponent<AudioSource>().Play();

        // Blocking canvas changes before switching means only the ignore-block call can show the
        // Dead canvas.
        UICanvasController.Instance.blockChange = true;
        UICanvasController.Instance.SetActiveCanvas_IgnoreBlock("Dead");
    }
    public void ShowForSecond()
    {
        // Stopping by name works because the coroutine is started by name. A repeat call restarts
        // the 2.5 s display.
        StopCoroutine("ShowForSecond_C");
        StartCoroutine("ShowForSecond_C");
    }
    public IEnumerator ShowForSecond_C()
    {
        cantPickUpTip.SetActive(true);
        var backImage = cantPickUpTip.GetComponent<Image>();
        var text = cantPickUpTip.GetComponentInChildren<TMP_Text>();
        backImage.color = new Color(backImage.color.r, backImage.color.g, backImage.color.b, 1);
        text.color = new Color(text.color.r, text.color.g, text.color.b, 1);
        yield return new WaitForSeconds(2.5f);
        float alpha = 1;
        // The fade takes about one second. The tip object stays active with alpha at or below
        // zero.
        while (alpha > 0)
        {
            alpha -= Time.deltaTime;
            backImage.color = new Color(backImage.color.r, backImage.color.g, backImage.color.b, alpha);
            text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
            yield return null;
        }
    }
}
