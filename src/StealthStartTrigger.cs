using UnityEngine;

/// <summary>
/// Child of the StealthObj; marks tracking as started on the first player entry.
/// </summary>
public class StealthStartTrigger : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        // The GetStart check keeps repeated entries from setting the flag again.
        if (other.gameObject.tag == "Player" && !transform.parent.GetComponent<StealthObj>().GetStart())
        {
            transform.parent.GetComponent<StealthObj>().SetStart(true);
        }
    }
}
