/*
 * Runs a quilting game with three quilts. The player selects a quilt through its question-mark
 * button and extends it by clicking the numbered thread whose shade the quilt's pattern expects
 * next. qMarkClick and threadClick update the chosen quilt and thread, and both lead into
 * checkSelection, which grows and lifts the quilt on a match or costs a life on a miss. Question
 * marks use child 0 for idle, 1 for selected and 2 for finished, and the selection display uses
 * child 15 for no thread. Quilts, question marks, effects and spawn positions are matched by array
 * index.
 */
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using Randomizer = EduUtils.GameUtil.Randomizer;

public class QuiltingGame : MainGameScript
{

    public LifeHUD lifeHUD;

    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;
    
    public Quilt[] quilts;
    public ObjectSequence[] qMarks;
    public ParticleSystem[] effects;
    public ObjectSequence selection;
    public ObjectSequence segmentPrefab;
    public GameObject[] threads;
    public Transform[] spawnPositions;
    
    public bool canCLick = true;

    public Randomizer simplePatternRandom = new Randomizer(0,4);
    public Randomizer patternRandom = new Randomizer(5,14);
    
    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;
    private SoundClip clickFXClip;
    // Use this for initialization
    void Start()
    {
        
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");
        
        // Patterns are generated before clicks are connected, because checkSelection reads each
        // quilt's nextGood.
        generatePatterns();

        foreach (var thread in threads)
        {
            thread.AddComponent<MouseEventSystem>().MouseEvent += threadClick;
        }

        foreach (var mark in qMarks)
        {
            mark.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += qMarkClick;
        }
    }

    /// <summary>
    /// Null when no quilt is selected, and threadClick does nothing then.
    /// </summary>
    private ObjectSequence currentQMark;
    
    private void qMarkClick(ObjectSequence target, MouseEventType type)
    {
        // Finished quilts (child 2) cannot be selected.
        if (type == MouseEventType.MOUSE_UP && canCLick && target.CurrentChildIndex != 2)
        {
            ObjectSequence previousQMark = currentQMark;
            // deselectQuilt clears currentQMark, so the previous value is kept to tell a repeat
            // click, which toggles the mark off, from a new choice.
            deselectQuilt();

            if (target != previousQMark)
            {
                target.setCurrentChildIndex(1);
                currentQMark = target;
                // A thread may already be chosen, so selecting a quilt can complete a match.
                checkSelection();
            }
            else
            {
                currentQMark = null;
            }
            
        }
    }

    private void threadClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_UP && canCLick && currentQMark != null)
        {
            sManager.Play(clickFXClip);
            
            // Clicking the thread already shown clears the choice to child 15. This relies on the
            // selection child being named "select" plus the thread's name.
            if ("select" + target.name == selection.CurrentChild.name)
            {
                selection.setCurrentChildIndex(15);
            }
            else
            {
                // Thread names must parse as integers; e.g. thread "3" shows selection child 2.
                selection.setCurrentChildIndex(int.Parse(target.name)-1);
                checkSelection();
            }
        }
    }

    private void checkSelection()
    {
        // A pick is only judged once both a thread and a quilt are chosen.
        if (selection.CurrentChildIndex != 15)
        {
            if (currentQMark != null)
            {
                // The mark's position in qMarks picks the quilt, effect and spawn point.
                int index = System.Array.IndexOf(qMarks, currentQMark);

                if (selection.CurrentChildIndex == quilts[index].nextGood)
                {
                    Debug.Log("Good click: " + selection.CurrentChildIndex);
                    sManager.Play(goodFXClip);
                    
                    ObjectSequence newSegment = Instantiate(segmentPrefab, spawnPositions[index].position, Quaternion.identity);

                    // The segment takes nextGood before doPatternStep advances it.
                    newSegment.setCurrentChildIndex(quilts[index].nextGood);
                    
                    quilts[index].addSegment(newSegment);
                    // Advances the expected shade and raises the quilt by one step; the quilt
                    // stays selected for the next thread.
                    quilts[index].doPatternStep();
                    quilts[index].moveUp();
                    // Assigned directly to the property, which clears the thread choice.
                    selection.CurrentChildIndex = 15;
                    effects[index].Play();
                    
                    if (quilts[index].isDone)
                    {
                        
                        deselectQuilt();
                        qMarks[index].setCurrentChildIndex(2);
                        
                        bool end = true;

                        foreach (var qMark in qMarks)
                        {
                            if (qMark.CurrentChildIndex != 2)
                            {
                                end = false;
                                break;
                            }
                        }

                        if (end)
                        {
                            // Victory waits for the last quilt's move tween to finish, via its
                            // MoveDone event.
                            quilts[index].MoveDone += lastQuiltMoveDone;
                        }
                    }
                }
                else
                {
                    Debug.Log("Bad click: " + selection.CurrentChildIndex);
                    // A miss clears both the quilt and the thread choice.
                    deselectQuilt();
                    selection.CurrentChildIndex = 15;
                    sManager.Play(badFXClip);
                    // When decreaseLifes returns 0, clicks are locked and the game ends as lost.
                    if (lifeHUD.decreaseLifes() == 0)
                    {
                        Debug.Log("END GAME BAD");
                        canCLick = false;
                        die(MainScriptDieType.Dead);
                    }
                }
            }
        }
    }

    private void lastQuiltMoveDone(Quilt target)
    {
        Debug.Log("End game good");

        canCLick = false;
        
        die(MainScriptDieType.Victory);
    }

    /// <summary>
    /// Finished marks keep child 2; all others return to idle.
    /// </summary>
    private void deselectQuilt()
    {
        foreach (var qMark in qMarks)
        {
            if (qMark.CurrentChildIndex != 2)
            {
                qMark.setCurrentChildIndex(0);
            }
        }

        currentQMark = null;
    }

    private void generatePatterns()
    {
        // Quilts 0 and 1 get two values from simplePatternRandom, built with 0 and 4. Quilt 2
        // pairs one of those with one value from patternRandom, built with 5 and 14. Each pattern
        // is set before Init, which reads it.
        quilts[0].pattern = new[]
        {
            simplePatternRandom.getRandom(),
            simplePatternRandom.getRandom(),
        };
        quilts[0].Init();

        quilts[1].pattern = new[]
            {
            simplePatternRandom.getRandom(),
            simplePatternRandom.getRandom(),
        };
        quilts[1].Init();

        quilts[2].pattern = new[]
        {
            simplePatternRandom.getRandom(),
            patternRandom.getRandom(),
        };
        quilts[2].Init();
    }

}
