/*
 * Makes a chapter or intro button react to the mouse by attaching a MouseEventSystem in Start and
 * choosing one of two handlers. If MainInterface.ownsGame is set, or the object is named cap1 or
 * intro, a click opens that chapter or the intro movie, and hovering toggles the over objects and
 * the cursor. Otherwise the child with the same name is grayed out, and a click only asks
 * MainInterface to show the buy box. Opening a chapter sets and resets the play list's current
 * chapter, then dispatches a navigation start event.
 */
using System;
using System.Linq;
using UnityEngine;
using EduUtils.Interface.Events;
using EduUtils.Visual;
using EduUtils.Interface;
using EduUtils.Interface.InterfacePlayList;
using EduUtils.Interface.Video;
using EduUtils.Events;

namespace EduUtils
{
    namespace Interface
    {
        /*
        Button related to capitean interface buttons. Enhanced with hover caption and test demonstration
        */
        public class EmeseButton : InterfaceButton
        {
            //If true, the intro movie plays from streaming assets on mobile platforms.
            public bool isIntroOffline;
            /// <summary>
            /// Objects shown while the pointer is over the button and hidden when it leaves; only
            /// the playable branch of Start uses them.
            /// </summary>
            public GameObject[] overGameObjects;

            MouseEventSystem mouseEventSystem;

            //Always called after Awake
            public void Start()
            {
                // cap1 and intro take the playable branch even when ownsGame is false; every other
                // button takes the locked branch.
                if (MainInterface.ownsGame || this.gameObject.name == "cap1" || this.gameObject.name == "intro")
                {
                    mouseEventSystem = this.gameObject.GetOrAddComponent<MouseEventSystem>();
                    MouseEventProccessor.Instance.captureMouseMouveEvents = true; //needed for MouseEnter, MouseExit
                    mouseEventSystem.MouseEvent += HandleMouseEvent;
                }
                else
                {
                    //CHAPTERS CAPTAIN BUTTON GRAY
                    this.gameObject.transform.Find(this.gameObject.name).gameObject.GetOrAddComponent<_2dxFX_GrayScale>();
                    mouseEventSystem = this.gameObject.GetOrAddComponent<MouseEventSystem>();
                    MouseEventProccessor.Instance.captureMouseMouveEvents = true; //needed for MouseEnter, MouseExit
                    mouseEventSystem.MouseEvent += showBuyBox;
                }

            }

            private void HandleMouseEvent(GameObject target, MouseEventType type)
            {
                if (type == MouseEventType.DOWN)
                {
                    openCap();
                }

                if (type == MouseEventType.ENTER)
                {
                    // The hotspot sits 36 pixels in along the top edge of the cursor image;
                    // passing null on exit restores the default cursor.
                    Cursor.SetCursor(handCursor, new Vector2(36, 0), CursorMode.Auto);

                    //Enable hover gameobject objects
                    foreach (GameObject go in overGameObjects)
                        go.SetActive(true);
                }
                else if (type == MouseEventType.EXIT)
                {
                    Cursor.SetCursor(null, new Vector2(36, 0), CursorMode.Auto);

                    //Disable hover gameobject objects
                    foreach (GameObject go in overGameObjects)
                        go.SetActive(false);
                }

            }

            private void showBuyBox(GameObject target, MouseEventType type)
            {
                if (type == MouseEventType.DOWN)
                {
                    // The click is forwarded unchanged, so MainInterface receives the pressed
                    // button as its target.
                    UnityEngine.Object.FindObjectOfType<MainInterface>().showBuyBox(target, type);
                }
            }


            //Actions to do when opening capitol
            private void openCap()
            {
                if (this.name != "intro")
                {
                    // The chapter number is read from the object name and made zero-based, so cap3
                    // gives index 2. A name with no number after cap makes int.Parse throw.
                    InterfacePlayList.ActionList.currentChapterIndex = int.Parse(this.gameObject.name.Replace("cap", "")) - 1; //kezdo fejezet modositasa
                    InterfacePlayList.ActionList.currentChapter.Reset();
                    NavigationEventSystem.getInstance().dispatchNavivigationStartEvent(new NavigationEventParams(NavigationEventParams.EventType.START,
                       NavigationEventParams.NavigationTargetType.CAPITOL, ""));
                }
                else
                {
                    MovieConfig.MovieType intromode = MovieConfig.MovieType.NORMAL;
                    // The intro is read from streaming assets only on mobile platforms with
                    // isIntroOffline set; everywhere else it uses the NORMAL movie type.
                    if (Application.isMobilePlatform && isIntroOffline)
                    {
                        intromode = MovieConfig.MovieType.STREAMING_ASSETS;
                    }
                    MovieConfig.Create("intro.mp4", "Interface", "Interface", true, true, false, false, true, intromode, false);
                    NavigationEventSystem.getInstance().dispatchNavivigationStartEvent(new NavigationEventParams(NavigationEventParams.EventType.START,
                        NavigationEventParams.NavigationTargetType.MOVIE, ""));
                }
            }


        }
    }
}
