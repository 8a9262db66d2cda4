/*
 * Casts a love effect at the aim point that stuns enemies in range, plays an eye animation there
 * and returns the ability to its container when the animation ends. Start gives each Enemy or
 * EnemyMonkey in the combat manager's list two hidden heart effects of its own; Activate moves the
 * ability, starts sound and animation and runs WaitForEndOfAnim, which stuns at once and resets
 * after the animation.
 */
using UnityEngine;
using System.Collections;

public class LovePotion : Ability {

    public Animation LoveEyeAnim = null;

    private Transform mTrans = null;
    private Transform abContainer = null;

    public GameObject HitFXPrefab_1 = null;
    public GameObject HitFXPrefab_2 = null;

    private CombatManager cManager = null;

    public override float GetRadius()
    {
        return radius;
    } 
    // Use this for initialization
    protected override void Start () {
       
        base.Start();
        mTrans = transform;
        // The parent at start is where ResetAbility returns the ability.
        abContainer = transform.parent;

        cManager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();

        //Initialize enemies hit fx
        for (int i = 0; i < cManager.lvlEnemyContainer.Count; i++ )
        {
            Enemy enemy = cManager.lvlEnemyContainer[i].GetComponent<Enemy>();
            EnemyMonkey monkey = cManager.lvlEnemyContainer[i].GetComponent<EnemyMonkey>();

            // An object with both Enemy and EnemyMonkey gets effects on Enemy only.
            if(enemy != null)
            {
                enemy.priv_multiHeartFx = (GameObject)Instantiate(HitFXPrefab_1);
                enemy.priv_multiHeartFx.name = "LoveHitEffect";
                enemy.priv_multiHeartFx.SetActive(false);

                enemy.priv_singleHeartFx = (GameObject)Instantiate(HitFXPrefab_2);
                enemy.priv_singleHeartFx.name = "LoveHitEffect";
                enemy.priv_singleHeartFx.SetActive(false);
            }
            else if(monkey != null)
            {
                monkey.priv_multiHeartFx = (GameObject)Instantiate(HitFXPrefab_1);
                monkey.priv_multiHeartFx.name = "LoveHitEffect";
                monkey.priv_multiHeartFx.SetActive(false);

                monkey.priv_singleHeartFx = (GameObject)Instantiate(HitFXPrefab_2);
                monkey.priv_singleHeartFx.name = "LoveHitEffect";
                monkey.priv_singleHeartFx.SetActive(false);
            }
        }
	
        LoveEyeAnim.gameObject.SetActive(false);
        
	}
	
	// Update is called once per frame
	protected override void Update () {
        base.Update();
	}

    public override void Activate()
    {
        // Stopping earlier coroutines keeps a previous cast's reset from cutting this one short.
        StopAllCoroutines();
        base.Activate();
    
        LoveEyeAnim.gameObject.SetActive(true);
        transform.position = abilityTarget;
        audioEffect.gameObject.SetActive(true);
        audioEffect.Play();
        StartCoroutine(WaitForEndOfAnim());
    }
    private void ResetAbility()
    {
        //Reset the ability
        transform.parent = abContainer;
        transform.localPosition = Vector3.zero;
        transform.rotation = Quaternion.identity;
        isActive = false;
        LoveEyeAnim.gameObject.SetActive(false);
    }

    IEnumerator WaitForEndOfAnim()
    {
        // The stun runs synchronously inside StartCoroutine; if LoveEyeAnim is not playing at that
        // point, the reset also happens before Activate returns.
        AreaDamageEnemies(abilityTarget, radius, length);

        while (LoveEyeAnim.isPlaying)
        {
            yield return null;
        }

        ResetAbility();
    }

    private void AreaDamageEnemies(Vector3 location, float f_radius, float f_length)
    {
        Collider[] hitColliders = Physics.OverlapSphere(location, f_radius);

        foreach (Collider col in hitColliders)
        {
            //regular enemy
            EnemyInput enemy = col.GetComponent<EnemyInput>();
            if (enemy != null)
            {
                // length is passed as the stun value to each root with EnemyInput in range; an
                // enemy with several colliders in range is stunned once per collider.
                enemy.rootObject.SendMessage("LoveStun", f_length);
            }
        }
    }
}
