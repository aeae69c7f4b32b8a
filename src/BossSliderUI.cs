/*
 * Tracks a boss enemy and shows its health as a fill amount together with its display name.
 * Enemies arrive through EventManager.OnRegisterEnemy, which is subscribed in Awake and removed in
 * OnDestroy. The last registered enemy with IsBoss set replaces any earlier one.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossSliderUI : MonoBehaviour
{
    public Text BossName;
    public GameObject HideObject;
    public Image BossSlider;

	protected Health _BossEnemyHealth;
    protected Enemy _BossEnemy;

    private void Awake()
    {
        EventManager.OnRegisterEnemy += OnRegisterEnemy;
    }

    void OnRegisterEnemy(Transform trans)
    {
        Enemy curEnemy = trans.GetComponent<Enemy>();
        if (curEnemy != null  && curEnemy.IsBoss)
        {
            _BossEnemyHealth = trans.GetComponent<Health>();
            _BossEnemy = curEnemy;
        }
    }

    void OnDestroy()
    {
        EventManager.OnRegisterEnemy -= OnRegisterEnemy;
    }

    void Update()
    {
        if (BossSlider != null)
        {
            HideObject.gameObject.SetActive(_BossEnemyHealth != null);

            if (_BossEnemyHealth != null)
            {
                BossSlider.fillAmount = Mathf.Clamp01(_BossEnemyHealth.CurrentHealth / _BossEnemyHealth.StartHealth);
                BossName.text = "Enemy Boss: " + _BossEnemy.Data.UIFriendlyName;

                // This second SetActive replaces the result of the first, so while a boss is
                // tracked the object is active only once the fill has reached zero.
                HideObject.SetActive(BossSlider.fillAmount == 0);
            }
        }
    }
}
