using UnityEngine;
using UnityEngine.UI;

public class ShowVersion : MonoBehaviour
{
    public Text version;
    // Start is called before the first frame update
    void Start()
    {
        // Falls back to a Text on the same object and does nothing if there is none.
        if(version == null)
        {
            version = GetComponent<Text>();
        }
        if(version != null)
        {
            version.text = "Ver. " + Application.version;
        }
    }
}
