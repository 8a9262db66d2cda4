/*
 * Applies a damage modifier to the parent Player and keeps it while this object's particle system
 * is alive, checking every half second. When the particles are gone, the modifier goes back to 1
 * and the object is destroyed. Until at least two particles exist, Update keeps trying to place
 * them.
 */
using UnityEngine;
using System.Collections;

public class Shield : MonoBehaviour
{
    private bool notSet = true;
    private ParticleSystem.Particle[] particles = new ParticleSystem.Particle[8];
    // Use this for initialization
    void Start()
    {
        particleSystem.Play();
    }

    // Update is called once per frame
    void Update()
    {
        if (notSet)
        {
            SetParticlePositions();
        }
    }

    void SetDamageModifier(int effectValue)
    {
        transform.parent.GetComponent<Player>().SetDamageModifier(effectValue);
    }

    void OnEnable()
    {
        StartCoroutine("CheckIfAlive");
    }

    void SetParticlePositions()
    {
        // The buffer holds eight entries, so at most eight particles are read here.
        int count = particleSystem.GetParticles(particles);

        if (count > 1)
        {
            Vector3 up = new Vector3(0f, 0f, 1f);
            Vector3 parentPos = Vector3.zero;
            for (int i = 0; i < count; i++)
            {
                Quaternion rotation = Quaternion.AngleAxis((Mathf.Acos((2 * Mathf.PI) / i)), up);
                Vector3 parentToChild = rotation * parentPos;

                particles[i].position = parentToChild;
            }
            // notSet stays true until a call sees two or more particles, so the placement runs on
            // a single pass only.
            notSet = false;
        }
    }

    IEnumerator CheckIfAlive()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);

            if (!particleSystem.IsAlive(true))
            {
                transform.parent.GetComponent<Player>().SetDamageModifier(1.0f);
                Destroy(this.gameObject);
            }
        }
    }
}
