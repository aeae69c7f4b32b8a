/*
 * Shows a convoy health bar. Every transform raised by EventManager.OnRegisterAlly that has a
 * Health is kept and the bar is shown, and each hit on any of them sets the fill to their mean
 * health fraction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConvoyUI : MonoBehaviour
{
    public GameObject ConvoySliderObj;
    public Image ConvoySlider;

	protected List<Health> _enemysHealth = new List<Health>();

    protected void OnEnable()
    {
        EventManager.OnRegisterAlly += RegisterEnemy;

		if(ConvoySliderObj != null)
		{
            // The bar stays hidden until an ally with a Health registers.
            ConvoySliderObj.SetActive(false);
		}
    }

    protected void OnDisable()
    {
        EventManager.OnRegisterAlly -= RegisterEnemy;
    }

    protected void RegisterEnemy(Transform trans)
    {
        Health t = trans.GetComponent<Health>();
        if (t != null)
        {
			_enemysHealth.Add(t);
			t.OnHit += OnEnemyHit;

			if(ConvoySliderObj != null)
			{
                ConvoySliderObj.SetActive(true);
			}
        }
    }

	protected void OnEnemyHit()
	{
		float health = 0;
		int count = 0;

		for (int i = 0; i < _enemysHealth.Count; i++)
		{
			Health enemy = _enemysHealth[i];
			
			if (enemy != null)
			{
				count++;
				// Fractions are averaged, not raw health: 50/100 and 200/200 give (0.5 + 1) / 2 =
				// 0.75. Entries whose objects are gone are skipped.
				health += enemy.CurrentHealth/enemy.StartHealth;
			}
		}
		ConvoySlider.fillAmount = health/count;
	}
}
