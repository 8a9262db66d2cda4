/*
 * Destroys its loading UI object and unloads unused assets on the first level load after
 * LoadManager.Cleanup has marked it.
 */
using UnityEngine;

public class LoadingUIManager : MonoBehaviour {

    public bool m_bMarkForDeletion = false;
                
    void OnLevelWasLoaded(int level)
    {
        if(m_bMarkForDeletion)
        {
            Object.Destroy(this.gameObject);
            Resources.UnloadUnusedAssets();
        }

    }
}
