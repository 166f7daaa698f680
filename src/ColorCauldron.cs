/*
 * Shows progress toward a target count by stretching the current child of colorBlob horizontally,
 * and tints the liquid from a color table. Init hides the tick and draws the scale, and assigning
 * sets redraws it immediately.
 */
using UnityEngine;
using EduUtils.Visual;
using DG.Tweening;

public class ColorCauldron : MonoBehaviour
{
    public GameObject tick;
    public ObjectSequence colorBlob;
    public Color[] blobColors;
    public _2dxFX_Color liquid;
    public Animator bubbleAnim;

    [SerializeField]
    private int _sets;

    public int setsToComplete = 5;

    public int sets
    {
        get
        {
            return _sets;
        }
        set
        {
            _sets = value;
            renderScale();
        }
    }

    public bool isComplete
    {
        get
        {
            return _sets >= setsToComplete;
        }
    }

    public void Init()
    {
        tick.SetActive(false);
        renderScale();
    }

    private void renderScale()
    {
        Vector3 newDefaultScale = colorBlob.CurrentChild.transform.localScale;

        // Width is the completed fraction: 3 of 5 sets gives 0.6, and the float cast stops integer
        // division from rounding it to 0.
        newDefaultScale.x = (float)_sets / setsToComplete;

        if (newDefaultScale.x > 1.0f)
        {
            newDefaultScale.x = 1.0f;
        }
        colorBlob.CurrentChild.transform.localScale = newDefaultScale;

    }

    public void setLiquidColor(int index)
    {
        liquid._Color = blobColors[index];
    }
}
