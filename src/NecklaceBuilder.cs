/*
 * Runs a shape-and-color matching game. Each round activates a random set: its second child holds
 * hidden forms, each given a random color, and its third child shows the same colors as the
 * pattern. The player picks a shape, which spawns one colored copy per spawn point, then picks a
 * color, then clicks hidden forms. A match by name and color reveals the form, and a mismatch
 * costs a life. Revealing every form of a set plays a particle effect, and when the effect ends
 * the next set follows, or victory after toAsk rounds. Clicks are allowed only while canClick is
 * true.
 */
using System.Collections.Generic;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using UnityEngine.Events;

public class NecklaceBuilder : MainGameScript
{
    public LifeHUD lifeHUD;

    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;
    public int toAsk = 3;
    public GameObject[] selectShapes;
    public GameObject[] sets;

    private Randomizer rndColor;
    private Randomizer rndSet;
    /// <summary>
    /// Zero-based index of the active set.
    /// </summary>
    private int currentSet;
    private List<GameObject> coloredForms;
    public Transform[] coloredFormSpawnPoints;
    public GameObject[] formPrefabs;
    private SelectableGameObject currentShapeSelected;
    private SelectableGameObject currentColorSelected;
    /// <summary>
    /// Forms revealed in the current set.
    /// </summary>
    private int formClickedCount;
    /// <summary>
    /// Rounds started so far, including the current one.
    /// </summary>
    private int asked;
    public ParticleSystemCleaner goodEffectPrefab;
    public bool canClick;
    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;
    private SoundClip clickFXClip;

    private void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        foreach (var shape in selectShapes)
        {
            shape.GetOrAddComponent<SelectableMouseEvent>().MouseEvent += SelectShapeClicked;
        }

        // Both randomizers give 1-based values; PutQ subtracts 1 before indexing.
        rndColor = new Randomizer(1, 5, false);
        rndSet = new Randomizer(1, sets.Length, false);

        PutQ();
    }

    private void SelectShapeClicked(SelectableGameObject target, MouseEventType type)
    {
        if (type != MouseEventType.MouseDown || !canClick || !target.Selectable) return;

        // Clicking a new shape selects it and spawns its colored copies. Clicking another shape
        // swaps the selection and clears the color choice. Clicking the selected shape again
        // deselects it and removes the copies.
        if (currentShapeSelected == null)
        {
            sManager.Play(clickFXClip);
            currentShapeSelected = target;
            currentShapeSelected.selected = true;
            InstantiateColoredShapes(target.gameObject);
        }
        else
        {
            currentShapeSelected.selected = false;
            currentColorSelected = null;

            if (currentShapeSelected != target)
            {
                sManager.Play(clickFXClip);
                currentShapeSelected = target;
                currentShapeSelected.selected = true;
                InstantiateColoredShapes(target.gameObject);
            }
            else
            {
                currentShapeSelected = null;
                currentColorSelected = null;
                DestroyOldShapes();
            }
        }
    }

    private void InstantiateColoredShapes(GameObject target)
    {
        // selectShapes and formPrefabs are matched by index.
        var shapeIndex = System.Array.IndexOf(selectShapes, target);
        DestroyOldShapes();
        coloredForms = new List<GameObject>();

        for (var i = 0; i < coloredFormSpawnPoints.Length; i++)
        {
            var coloredForm = Instantiate(formPrefabs[shapeIndex], coloredFormSpawnPoints[i].position, Quaternion.identity);
            // The copy at spawn point i shows color i, so the prefab needs at least as many colors
            // as there are spawn points.
            coloredForm.GetComponent<ObjectSequence>().setCurrentChildIndex(i);
            coloredForm.GetOrAddComponent<SelectableMouseEvent>().MouseEvent += ColoredShapeClicked;
            coloredForms.Add(coloredForm);
        }
    }

    private void ColoredShapeClicked(SelectableGameObject target, MouseEventType type)
    {
        if (type != MouseEventType.MouseDown || !canClick || !target.Selectable) return;

        if (currentColorSelected == null)
        {
            sManager.Play(clickFXClip);
            currentColorSelected = target;
            currentColorSelected.selected = true;
            // A chosen color is marked by dimming it to 40% alpha, and the alpha is restored
            // before the selection changes or clears.
            ChangeAlpha(0.4f);
        }
        else
        {
            currentColorSelected.selected = false;
            if (currentColorSelected != target)
            {
                sManager.Play(clickFXClip);
                ChangeAlpha(1f);
                currentColorSelected = target;
                currentColorSelected.selected = true;
                ChangeAlpha(0.4f);
            }
            else
            {
                ChangeAlpha(1f);
                currentColorSelected = null;
            }
        }
    }

    private void ChangeAlpha(float alpha)
    {
        // Works on the colored child currently shown by the selected form.
        var sr = currentColorSelected.target.GetComponent<ObjectSequence>().CurrentChild
            .GetComponent<SpriteRenderer>();
        var col = sr.color;
        col = new Color(col.r, col.g, col.b, alpha);
        sr.color = col;
    }

    private void DestroyOldShapes()
    {
        if (coloredForms != null && coloredForms.Count > 0)
        {
            foreach (var form in coloredForms)
            {
                Destroy(form);
            }
        }
    }

    private void PutQ()
    {
        asked++;
        formClickedCount = 0;
        currentSet = rndSet.getRandom(false) - 1;
        sets[currentSet].SetActive(true);
        var hidden = sets[currentSet].transform.GetChild(1);
        var toClick = sets[currentSet].transform.GetChild(2);

        for (var i = 0; i < hidden.childCount; i++)
        {
            // When hasNumbersLeft is false, the color rule is reset before drawing, so a set may
            // hold more forms than the pool gives out at once.
            if (!rndColor.randomRule.hasNumbersLeft()) rndColor.randomRule.Reset();
            var colorIndex = rndColor.getRandom(false) - 1;
            var hiddenForm = hidden.GetChild(i).gameObject;
            hiddenForm.GetOrAddComponent<MouseEventSystem>().MouseEvent += HiddenFormClicked;
            var hiddenSequence = hiddenForm.GetComponent<ObjectSequence>();
            hiddenSequence.setCurrentChildIndex(colorIndex);
            // The color is set but its sprite is hidden until the form is revealed.
            hiddenSequence.CurrentChild.GetComponent<SpriteRenderer>().enabled = false;
            // Hidden form i and pattern form i get the same color, so the pattern needs at least
            // as many children as the hidden group.
            var toClickSequence = toClick.GetChild(i).gameObject.GetComponent<ObjectSequence>();
            toClickSequence.setCurrentChildIndex(colorIndex);
        }

        canClick = true;
    }

    private void HiddenFormClicked(GameObject target, MouseEventType type)
    {
        if (type != MouseEventType.MouseDown || !canClick || currentShapeSelected == null ||
            currentColorSelected == null)
            return;

        var currentOsTarget = target.GetComponent<ObjectSequence>();

        // A match needs the selected shape's name to equal the hidden form's name and the selected
        // color's index to equal the hidden form's color index.
        if (currentShapeSelected.name == target.name &&
            currentColorSelected.gameObject.GetComponent<ObjectSequence>().CurrentChildIndex ==
            currentOsTarget.CurrentChildIndex)
        {
            //Good, show
            Debug.Log("GOOD CLICK");
            sManager.Play(goodFXClip);
            // Unsubscribing makes a revealed form ignore further clicks, so each form is counted
            // once.
            target.GetComponent<MouseEventSystem>().MouseEvent -= HiddenFormClicked;
            currentOsTarget.CurrentChild.GetComponent<SpriteRenderer>().enabled = true;

            formClickedCount++;

            // The set is done when the count reaches the number of pattern forms.
            if (formClickedCount >= sets[currentSet].transform.GetChild(2).childCount)
            {
                Debug.Log("SET DONE");
                ParticleSystemCleaner goodEffect = Instantiate(goodEffectPrefab, new Vector3(2.4f, 0f, 0f), Quaternion.identity);
                goodEffect.ParticleSystemDone += GoodEffectDone;
            }
        }
        else
        {
            Debug.Log("BAD CLICK");
            sManager.Play(badFXClip);
            // The game is lost only when decreaseLifes returns 0.
            if (lifeHUD.decreaseLifes() == 0)
            {
                //end game, loose
                Debug.Log("END GAME BAD");
                canClick = false;
                die(MainScriptDieType.Dead);
            }
        }
    }

    private void GoodEffectDone(ParticleSystemEvent target)
    {
        // asked is raised in PutQ, so with toAsk 3 victory follows the third finished set.
        if (asked >= toAsk)
        {
            Debug.Log("END GAME GOOD");
            canClick = false;
            die(MainScriptDieType.Victory);
        }
        else
        {
            Debug.Log("LOAD NEXT SET");
            // The finished set is hidden before the next one is drawn.
            sets[currentSet].SetActive(false);
            PutQ();
        }
    }
}
