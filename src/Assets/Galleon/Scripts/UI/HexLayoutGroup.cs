using UnityEngine;
using com.torvinex.pangolin.util;
using UnityEngine.UI;

/// <summary>
/// Places children on a staggered hex grid, with odd rows shifted half a cell right and holding one
/// fewer column.
/// </summary>
public class HexLayoutGroup : LayoutGroup
{
    public float Spacing;
    public Vector2 Size;
    public int MaxColumns;

    protected override void OnEnable()
    {
        base.OnEnable();

        CalculateHex();
    }

    /// <summary>
    /// Left empty because CalculateHex already positions children during the layout input pass.
    /// </summary>
    public override void SetLayoutHorizontal()
    {
    }

    public override void SetLayoutVertical()
    {
    }

    public override void CalculateLayoutInputVertical()
    {
        CalculateHex();
    }

    public override void CalculateLayoutInputHorizontal()
    {
        CalculateHex();
    }

    private void CalculateHex()
    {
        if (transform.childCount == 0)
            return;

        var paddingSize = new Vector2(padding.horizontal, padding.vertical);
        var rectSize = rectTransform.rect.size - paddingSize;

        //used to calculate the total size required for this layout
        var layoutSize = new Vector2(0, 0);

        //stores the position at which the next element will be placed at
        var nextElementPos = new Vector2(0, 0);
        var storedElementPos = new Vector2[transform.childCount];

        int rowCount = 0;
        int implicitColumn = 0;
        int implicitColumnCount = MaxColumns;

        //we need an extra variable to keep track of whether or not the
        //first element of each row has been shifted up or right
        //e.g. layout is limited to three implicit columns...
        //  V1 is shifted to the right (implicitRow = 1)
        //  V2 is shifted and placed into implicitRow 2
        //  the next element would be checked into implicitRow 0,
        //  but we need make sure we know that we have been shifted now!
        var implicitRow = 0;

        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i) as RectTransform;
            storedElementPos[i] = nextElementPos;


            // The last child gets a position but does not advance the cursor, so nextElementPos
            // ends on the last element's origin.
            if (i == transform.childCount - 1)
                continue;
            else
            {
                // Wrap when the next cell would overflow the width or hit the column cap; odd rows
                // allow one column fewer (implicitColumnCount - implicitRow).
                if (nextElementPos.x + Spacing + Size.x * 1.5f > rectSize.x
                    || (implicitColumnCount != 0 && implicitColumn + 1 >= implicitColumnCount-implicitRow))
                {
                    if (rowCount == 0)
                    {
                        // The first row that wraps fixes the column count for every later row,
                        // even when MaxColumns is 0.
                        implicitColumnCount = implicitColumn + 1;
                    }

                    rowCount++;
                    implicitColumn = 0;

                    implicitRow = (rowCount % 2 == 1) ? 1 : 0;

                    // Odd rows start half a cell plus half a spacing in, e.g. Size.x 100 and
                    // Spacing 10 give 55.
                    nextElementPos.x = (rowCount % 2 == 1) ? (Size.x * 0.5f + Spacing * 0.5f) : 0;
                    nextElementPos.y += Spacing + Size.y;

                    layoutSize.y = Mathf.Max(layoutSize.y, nextElementPos.y);
                }
                else
                {
                    implicitColumn++;
                    nextElementPos.x += Spacing + Size.x;
                    layoutSize.x = Mathf.Max(layoutSize.x, nextElementPos.x);
                }
            }
        }

        layoutSize.x = Mathf.Max(layoutSize.x, nextElementPos.x);
        layoutSize.y = Mathf.Max(layoutSize.y, nextElementPos.y);

        // Centres the block of cells, which is layoutSize plus one Size wide. With rect 500,
        // origins 0/110/220 and Size 100: (500-220)/2 - 50 = 90, so the cells span 90..410.
        var borderOffset = (rectSize - layoutSize) * 0.5f - Size * 0.5f;

        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i) as RectTransform;
            SetChildAlongAxis(child, 0, borderOffset.x + storedElementPos[i].x, Size.x);
            SetChildAlongAxis(child, 1, borderOffset.y + storedElementPos[i].y, Size.y);
        }
    }
}
