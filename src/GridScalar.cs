/*
 * Resizes a GridLayoutGroup's cells so constraintCount cells fill its RectTransform on each axis,
 * optionally square, then spreads leftover space as spacing. It runs on Awake, and in Update in
 * the editor or when adaptInUpdate is set.
 */
using UnityEngine;
using UnityEngine.UI;


[ExecuteInEditMode]
public class GridScalar : MonoBehaviour
{
    private GridLayoutGroup grid;

    public bool adaptInUpdate = true;
    public bool isSquare = true;
    public Vector2 minSpacing;

    private RectOffset gridPadding;
    private RectTransform rectTransform;

    private void Awake()
    {
        // Without a RectTransform of its own Adapt does nothing.
        rectTransform = transform as RectTransform;
        grid = GetComponent<GridLayoutGroup>();
        Adapt();
    }

    void Start()
    {
    }

    void Update()
    {
        if ((adaptInUpdate || !Application.isPlaying))
        {
            // A missing grid is looked up and that frame skipped; Adapt runs from the next Update.
            if(grid == null)
            {
                grid = GetComponent<GridLayoutGroup>();
                return;
            }

            Adapt();
        }

    }

    public void Adapt()
    {
        if(rectTransform == null)
        {
            return;
        }

        Vector2 rectSize = new Vector2(rectTransform.rect.width, rectTransform.rect.height);
        // This spacing is used only for the cell size below; the final spacing replaces it.
        grid.spacing = minSpacing;

        // constraintCount divides both axes. Example: width 1000, count 4, minSpacing.x 10 gives
        // (1000 - 30)/4 = 242.5.
        Vector2 size = new Vector2((rectSize.x - minSpacing.x * (grid.constraintCount - 1)) / grid.constraintCount, (rectSize.y - minSpacing.y * (grid.constraintCount - 1)) / grid.constraintCount);

        if (isSquare)
        {
            // Square cells take the smaller side, e.g. 242.5 by 300 becomes 242.5 by 242.5,
            // leaving more vertical spacing.
            float minSide = (size.x < size.y) ? size.x : size.y;
            size = Vector2.one * minSide;
        }

        // Spacing is then spread out of the leftover space: (1000 - 4*242.5) / 4 = 7.5.
        grid.spacing = new Vector2((rectSize.x - size.x * grid.constraintCount) / grid.constraintCount, (rectSize.y - size.y * grid.constraintCount) / grid.constraintCount);

        grid.cellSize = size;
    }
}
