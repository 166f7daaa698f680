/*
 * Shows the second indicator sprite for game elements and the first for every other element type.
 */
using UnityEngine;
using EduUtils.Interface.CapitolInterface;

//Special qualefen2 indicator with different sprites depending on element type
public class Qualefen2Indicator : Indicator {
    public GameObject[] indicators;

    public override void UpdateIndicator(Element interfaceElement)
    {
        // indicators needs at least two entries, and the unused one is hidden first.
        if (interfaceElement.type == CapElementType.GAME)
        {
            indicators[0].SetActive(false);
            indicators[1].SetActive(true);
        }
        else
        {
            indicators[1].SetActive(false);
            indicators[0].SetActive(true);
        }
    }
}
