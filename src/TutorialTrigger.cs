/*
 * Advances the tutorial when an object on layer 16 or 20 enters or stays in this trigger while the
 * tutorial's current step expects this trigger's m_Action; the trigger then destroys itself. If no
 * object tagged Tutorial exists at the end of the first frame, the trigger removes itself.
 */
using UnityEngine;
using System.Collections;

public class TutorialTrigger : MonoBehaviour
{
    TutorialManager tutorial;
    public TutorialStep.TutorialAction m_Action;

    void Start()
    {
        StartCoroutine(SetupTrigger());
    }

    IEnumerator SetupTrigger()
    {
        // The lookup waits for the end of the first frame, after that frame's Start calls have
        // run.
        yield return new WaitForEndOfFrame();

        GameObject tutorialObject = GameObject.FindGameObjectWithTag("Tutorial");

        if( tutorialObject == null )
        {
            yield return null;
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// OnTriggerStay repeats the entry check, so a collider that is already inside when the
    /// matching step becomes current still advances the tutorial.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer == 16 || other.gameObject.layer == 20)
        {
            GameObject tutorialObject = GameObject.FindGameObjectWithTag("Tutorial");
            if (tutorialObject != null)
            {
                tutorial = tutorialObject.GetComponent<TutorialManager>();
            }

            if (tutorial != null && tutorial.GetCurrentStep().m_Action == m_Action)
            {
                tutorial.NextPage();
                Destroy(this.gameObject);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 16 || other.gameObject.layer == 20)
        {
            GameObject tutorialObject = GameObject.FindGameObjectWithTag("Tutorial");
            if (tutorialObject != null)
            {
                tutorial = tutorialObject.GetComponent<TutorialManager>();
            }

            if (tutorial != null && tutorial.GetCurrentStep().m_Action == m_Action)
            {
                tutorial.NextPage();
                Destroy(this.gameObject);
            }
        }
    }
}
