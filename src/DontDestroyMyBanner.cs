/*
 * Keeps one banner object across scene loads: the first instance shows the top banner and
 * persists, while later copies destroy themselves.
 */
using UnityEngine;

public class DontDestroyMyBanner : MonoBehaviour
{
    public static DontDestroyMyBanner instance;
    void Start()
    {
        if (instance != null)
        {
           Destroy(this.gameObject);
        }
        else
        {
            instance = this;

            AdsController.Instance().ShowTopBanner();

            Debug.Log("Dont destroy my banner");

            DontDestroyOnLoad(this.gameObject);
        }
    }
}
