/*
 * Draws tracked transforms as blips on a UI radar around a player, and rotates the radar by the
 * player's heading. Subclasses add blips with SetEntitiy and remove them with RemoveEntity.
 * FixedUpdate redraws only after Initialize has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Radar : MonoBehaviour {

    protected Transform player;

    bool initialized;

	public RectTransform thisRadar;
	public Image EnemyPrefab;
	public Image AllyPrefab;
	public Image DestinationPrefab;

	public RectTransform Map;

    protected List<Blip> Blips = new List<Blip>();

    private float Radius = 100f;
	public AnimationCurve radarDistance;
	public float Zoom = 1f;

    [System.Serializable]
    public class Blip
    {
        public Transform target;
        public Image image;
    }

    protected virtual void Initialize()
    {
		SetRadar ();

        initialized = true;
    }

    public void SetRadar()
    {
        // Example: a radar 300 wide gives a radius of 200, so blips stop at 133.3 from the centre.
        Radius = thisRadar.sizeDelta.x / 1.5f;
    }

    public void ResetRadar()
    {
        Blips.Clear();
    }
	
    protected void SetEntitiy(Transform enemy, Image blipPrefab)
    {
        Blip b = new Blip();
		b.target = enemy;
		// Cloned next to the prefab under the same parent and then activated, so an inactive
		// template still gives a visible blip.
		b.image = Instantiate(blipPrefab, blipPrefab.transform.parent);
        b.image.gameObject.SetActive(true);

        ResetBlip(b);

        Blips.Add(b);
    }

    protected void RemoveEntity(Transform enemy)
    {
        Blip b = Blips.Find(x => x.target == enemy);
		if (b != null) {
			Blips.Remove (b);
			Destroy (b.image);
		}
    }

    void RemoveEntity(Blip blip)
    {
        Blips.Remove(blip);
		Destroy(blip.image);
    }

    public void ResetBlip(Blip blip)
    {
		blip.image.color = Color.white;
    }

    // Update is called once per frame
    void FixedUpdate () {
		if (!initialized)
			return;

        UpdateRadar();
    }

    public void UpdateRadar()
    {
        thisRadar.transform.localEulerAngles = new Vector3(0, 0, GetPlayerRotation());

		for (int i = 0; i < Blips.Count; i++) {
			Blip blip = Blips [i];
			// Blips whose target was destroyed are removed here.
			if (blip.target == null) {
				RemoveEntity(blip);
				continue;
			}

			// Each blip is turned against its target's heading.
			blip.image.transform.localEulerAngles = new Vector3 (0, 0, -blip.target.eulerAngles.y);

			Vector2 playerPos = new Vector2 (player.position.x, player.position.z);
			Vector2 enemyPos = new Vector2 (blip.target.position.x, blip.target.position.z);
			Vector3 direction = enemyPos - playerPos;
			// Planar distance is divided by Zoom: 50 units apart with Zoom 2 places the blip 25
			// from the centre, capped at two thirds of Radius.
			float distance = direction.magnitude / Zoom;
			direction.Normalize ();
			direction *= distance > ((Radius / 3) * 2) ? ((Radius / 3) * 2) : distance;
			blip.image.transform.localPosition = direction;
		}
    }

    protected virtual float GetPlayerRotation()
    {
        return player.localEulerAngles.y;
    }
}
