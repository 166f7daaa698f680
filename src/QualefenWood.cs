/*
 * Handles the log-collecting stage: W/S or the arrow keys move the character between heights while
 * MAP_TWEEN scrolls the map. Touching a log collects it and fills the next score slot. Touching
 * anything else pauses the map and costs a life. It then freezes movement until a bad-hit effect
 * finishes, or ends the game when lives reach zero. endGameGood decides from the collected count
 * whether the stage passes.
 */
using UnityEngine;
using EduUtils.Events;
using EduUtils.Visual;
using DG.Tweening;
using UnityEngine.Events;

public class QualefenWood : MonoBehaviour
{
    public QualefenLevelManager mainScript;

    public Transform effectTarget;
    public ParticleSystemCleaner badEffectPrefab;
    public QualefenYChanger qualefen;
    public ObjectSequence[] scoreLogs;
    private int logsCollected = 0;
    private bool lost = false;

    private KeyboardEventSystem keyboard;

    public event UnityAction LevelDone;

    void Start ()
	{
        keyboard = gameObject.AddComponent<KeyboardEventSystem>();
        // Only these two keys are reported to keyPressed; the other keys reach it through the maps
        // below.
        keyboard.addKey(KeyCode.UpArrow, KeyCode.DownArrow);

        // W to up and S to down
        keyboard.addMap(KeyCode.W, KeyCode.UpArrow);
        keyboard.addMap(KeyCode.S, KeyCode.DownArrow);
        keyboard.KeyBoardEvent += keyPressed;

        qualefen.gameObject.AddComponent<ColliderEventSystem>().TriggerEntered += qualefenHit;
	}

    private void qualefenHit(ColliderEventSystem eventTarget, Collider2D other)
    {
        if (other.name.StartsWith("log"))
        {
            mainScript.sManager.Play(mainScript.collectFXClip);
            Destroy(other.gameObject);
            // logsCollected also indexes scoreLogs, so the slots fill in array order, each
            // switched to its child 1.
            scoreLogs[logsCollected].setCurrentChildIndex(1);
            logsCollected++;
        }
        else
        {
            Debug.Log("bad hit!");
            mainScript.sManager.Play(mainScript.badFXClip);

            DOTween.Pause("MAP_TWEEN");

            // The lost flag stops a second hit from ending the game twice or playing on after it.
            if (mainScript.lifeHUD.decreaseLifes() == 0 && !lost)
            {
                lost = true;
                qualefen.canMove = false;
                mainScript.EndGameBad();
            }
            else if (!lost)
            {
                Instantiate(badEffectPrefab, effectTarget.position, Quaternion.identity).ParticleSystemDone += badEffectDone;
                Destroy(other.gameObject);
                // Movement and the map both stay stopped until badEffectDone restarts them.
                qualefen.canMove = false;
            }
        }
    }

    private void badEffectDone(ParticleSystemEvent target)
    {
        // After a loss, the effect's end must not restart the map or movement.
        if (lost)
            return;

        qualefen.canMove = true;
        DOTween.Play("MAP_TWEEN");
    }

    private void keyPressed(KeyboardEventType type, KeyCode keyCode)
    {
        if (type == KeyboardEventType.DOWN)
        {
            if (keyCode == KeyCode.UpArrow)
            {
                // setCurrentPosition clamps out-of-range indexes and ignores calls while canMove
                // is false.
                qualefen.setCurrentPosition(qualefen.currentIndex - 1);
            }

            if (keyCode == KeyCode.DownArrow)
            {
                qualefen.setCurrentPosition(qualefen.currentIndex + 1);
            }
        }
    }

    public void endGameGood()
    {
        // Integer division: with 7 score slots, 3 logs pass and 2 fail.
        if (logsCollected >= scoreLogs.Length / 2)
        {
            mainScript.sManager.Play(mainScript.goodFXClip);
            Debug.Log("end level good!");
            qualefen.canMove = false;
            LevelDone();
        }
        else
        {
            mainScript.sManager.Play(mainScript.badFXClip);
            DOTween.Pause("MAP_TWEEN");

            mainScript.EndGameBad();
        }
    }
}
