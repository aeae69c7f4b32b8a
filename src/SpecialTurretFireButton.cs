/*
 * Drives the special turret's fire button from EventManager events. The button stays hidden and
 * unclickable until the first OnSpecialTurretAvailable shows it and sets its icon once. After
 * that, each availability makes it clickable, and its colour blends with range. A click disables
 * it and raises the fire event until the next availability. Duration and cooldown events fill the
 * timer ring in opposite directions.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialTurretFireButton : MonoBehaviour
{
	public Color TurretReadyColor;
	public Color TurretOutOfRangeColor;
	public Color TurretUsedColor;
	public Color DurationColor;
	public Color CooldownColor;
	public Color CooldownColorBack;

	public Image FireButtonImage;
	public Image ButtonTimerImage;
	public Image ButtonIconImage;

	/// <summary>
	/// Set by the first availability event, so images and icon are set up only once.
	/// </summary>
	private bool init;
	private bool inRange;

	/// <summary>
	/// Gates Update's range colouring; false from a click until the next availability.
	/// </summary>
	private bool fireReady;

	void Awake()
	{
		FireButtonImage.enabled = false;
		ButtonTimerImage.enabled = false;
		ButtonIconImage.enabled = false;
		FireButtonImage.raycastTarget = false;
		FireButtonImage.color = TurretReadyColor;
		ButtonTimerImage.color = DurationColor;
		ButtonTimerImage.fillAmount = 0;

		inRange = false;
		fireReady = false;
		init = false;
	}

	void OnEnable()
	{
		EventManager.OnUpdateSpecialTurretCooldown += OnUpdateSpecialTurretCooldown;
		EventManager.OnUpdateSpecialTurretDuration += OnUpdateSpecialTurretDuration;
		EventManager.OnSpecialTurretAvailable += OnSpecialTurretAvailable;
		EventManager.OnSpecialTurretInRange += OnSpecialTurretInRange;
	}

	void OnDisable()
	{
		EventManager.OnUpdateSpecialTurretCooldown -= OnUpdateSpecialTurretCooldown;
		EventManager.OnUpdateSpecialTurretDuration -= OnUpdateSpecialTurretDuration;
		EventManager.OnSpecialTurretAvailable -= OnSpecialTurretAvailable;
		EventManager.OnSpecialTurretInRange -= OnSpecialTurretInRange;
	}

	void Update()
	{
		if (!fireReady)
		{
			return;
		}

		// Blending by deltaTime × 10 eases toward the target colour, e.g. about 0.17 of the gap
		// per frame at 60 fps.
		FireButtonImage.color = Color.Lerp(FireButtonImage.color, inRange ? TurretReadyColor : TurretOutOfRangeColor, Time.deltaTime * 10.0f);
	}

	public void FireButtonClicked()
	{
		// Turning off raycasts blocks further clicks until OnSpecialTurretAvailable turns them
		// back on.
		FireButtonImage.raycastTarget = false;
		FireButtonImage.color = TurretUsedColor;
		fireReady = false;

		EventManager.SpecialTurreFire();
	}

	private void OnSpecialTurretAvailable(TurretType turretType)
	{
		if (!init)
		{
			FireButtonImage.enabled = true;
			ButtonTimerImage.enabled = true;
			ButtonIconImage.enabled = true;
			// Looks up the icon by turret type in the database's special gun list.
			ButtonIconImage.sprite = Database.Instance.SpecialGuns.Find(x => x.TurretType == turretType).Sprite.Value;
			init = true;
		}

		FireButtonImage.raycastTarget = true;
		ButtonTimerImage.fillAmount = 0;
		FireButtonImage.color = TurretReadyColor;

		fireReady = true;
	}

	private void OnUpdateSpecialTurretDuration(float duration)
	{
		// Duration is drawn counter-clockwise in DurationColor as given.
		ButtonTimerImage.fillAmount = duration;
		ButtonTimerImage.color = DurationColor;
		ButtonTimerImage.fillClockwise = false;
	}

	private void OnUpdateSpecialTurretCooldown(float cooldown)
	{
		// Cooldown is inverted, e.g. 0.25 fills 0.75 clockwise. Its colours blend per call, so the
		// speed of the blend depends on how often the event fires.
		ButtonTimerImage.fillAmount = 1 - cooldown;
		ButtonTimerImage.color = Color.Lerp(ButtonTimerImage.color, CooldownColor, Time.deltaTime * 10.0f);
		FireButtonImage.color = Color.Lerp(FireButtonImage.color, CooldownColorBack, Time.deltaTime * 10.0f);
		ButtonTimerImage.fillClockwise = true;
	}

	private void OnSpecialTurretInRange(bool _inRange)
	{
		inRange = _inRange;
	}
}
