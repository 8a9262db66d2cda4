using UnityEngine;

/// <summary>
/// A weapon's shot. It flies along direction at projectileSpeed while isActive and expires
/// projectileLife seconds after its launch time (life). The first target it enters gets its damage
/// as a "TakeDamage" message and sees its explosion: hero shots hit enemies and towers, enemy shots
/// (m_isEnemy) hit heroes and their tank. Pooled shots are parked for reuse, spawned ones destroyed.
/// </summary>
public class Projectiles : MonoBehaviour
{
	public float damage;
	public Vector3 direction;
	public float projectileSpeed = 5f;
	// Shots spawned per fire (Pistol, MachineGun) get no life from their weapon and keep this one.
	public float projectileLife = 2f;
	public float life;
	public bool isActive;
	public bool m_isEnemy;
	public GameObject explosion;

	private AudioSource hitAudio;
	private GameObject explosionInstance;
	private bool pooled;

	void Start ()
	{
		// A pooled shot is launched by its weapon (isActive set) before its first frame; a shot
		// spawned per fire starts flying here.
		pooled = isActive;
		if(!isActive)
		{
			isActive = true;
			life = Time.time;
		}
	}

	void Update ()
	{
		if(!isActive)
			return;

		transform.position += direction.normalized * projectileSpeed * Time.deltaTime;

		if(Time.time - life >= projectileLife)
			Finish();
	}

	void OnTriggerEnter (Collider other)
	{
		if(!isActive)
			return;

		GameObject target = m_isEnemy ? HeroHit(other) : EnemyHit(other);
		if(target == null)
			return;

		target.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
		ShowExplosion();

		// A gas cloud drifts on through everything it meets.
		if(gameObject.tag != "Gas")
			Finish();
	}

	GameObject EnemyHit (Collider other)
	{
		EnemyInput input = other.GetComponent<EnemyInput>();
		if(input != null)
			return input.rootObject;
		if(other.GetComponent<EnemyController>() != null || other.GetComponent<TowerObject>() != null)
			return other.gameObject;
		return null;
	}

	GameObject HeroHit (Collider other)
	{
		if(other.GetComponent<Player>() != null)
			return other.gameObject;
		TriggerHelper helper = other.GetComponent<TriggerHelper>();
		if(helper != null)
			return helper.toAttach;
		TriggerHelper_Tank tank = other.GetComponent<TriggerHelper_Tank>();
		if(tank != null)
			return tank.toAttach;
		return null;
	}

	void ShowExplosion ()
	{
		if(hitAudio != null)
			hitAudio.Play();
		if(explosion == null)
			return;

		// One explosion per shot, made on its first hit and replayed on later ones.
		if(explosionInstance == null)
			explosionInstance = Instantiate(explosion) as GameObject;
		explosionInstance.transform.position = transform.position;
		explosionInstance.SetActive(true);

		Animation anim = explosionInstance.GetComponentInChildren<Animation>();
		if(anim != null)
		{
			anim.Stop();
			anim.Play();
		}
		ParticleSystem particles = explosionInstance.GetComponentInChildren<ParticleSystem>();
		if(particles != null)
		{
			particles.Stop();
			particles.Play();
		}
	}

	void Finish ()
	{
		isActive = false;
		if(pooled)
		{
			// Parked where the weapons keep their idle shots.
			transform.position = new Vector3(0f, 1000f, 0f);
			gameObject.SetActive(false);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void SetAudio (AudioSource audio)
	{
		hitAudio = audio;
	}

	/// <summary>
	/// The explosion lives outside the shot, so it is removed when the weapon removes its shots.
	/// </summary>
	public void CleanUp ()
	{
		if(explosionInstance != null)
			Destroy(explosionInstance);
	}
}
