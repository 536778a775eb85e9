/*
 * Adjusts the attached RectTransform's vertical offsets. When isDebug is set, Adapt moves the top
 * edge by monoBrov × Screen.height; otherwise it zeroes both vertical offsets. If getInfoFrom is
 * assigned, Adapt first copies that instance's values and, by default, negates monoBrov.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AdaptIphoneX : MonoBehaviour
{
    public AdaptIphoneX getInfoFrom;

    [Range(-1, 1)]
    public float monoBrov;

    RectTransform rect;
    public bool isDebug;

    public bool inverseInformer = true;

    void Awake()
    {
        isDebug = false;
    }

    void Start()
    {
        Adapt();
    }

    public void Adapt()
    {
        if (getInfoFrom != null)
        {
            monoBrov = getInfoFrom.monoBrov * (inverseInformer ? -1 : 1);
            isDebug = getInfoFrom.isDebug;
        }
        
        rect = GetComponent<RectTransform>();    

        if (isDebug)
        {
            // Only the top edge moves: monoBrov 0.05 on a 2000-px-high screen sets offsetMax.y to
            // -100.
            rect.offsetMax = new Vector2(rect.offsetMax.x, (-1) * Screen.height * monoBrov);
        }
        else
        {
            rect.offsetMin = new Vector2(rect.offsetMin.x, 0);
            rect.offsetMax = new Vector2(rect.offsetMax.x, 0);
        }        
    }
}
