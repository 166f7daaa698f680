// Headless player: plays the host's part for the engine stand-in (new scene, prefabs, frame stepping, pointer and key input).
using System;
using UnityEngine;

namespace Headless
{
    public static class Player
    {
        public const float FrameTime = 0.02f;

        /// <summary>Drops every object (scene and prefabs), pending timers, coroutines and input state; game time 0; then makes a "Main Camera" GameObject with a Camera at z = -10.</summary>
        public static void NewScene()
        {
            HeadlessRuntime.Reset();
            var cam = new GameObject("Main Camera");
            cam.AddComponent<Camera>();
            cam.transform.position = new Vector3(0, 0, -10);
        }

        /// <summary>Makes a GameObject that is a prefab: kept out of the scene (no messages, no contacts, no hits, not found by Find/FindObjectOfType), copied into the scene by Instantiate. Children parented under it and components added to it stay out of the scene.</summary>
        public static GameObject NewPrefab(string name)
        {
            var g = new GameObject(name);
            HeadlessRuntime.MakePrefab(g);
            return g;
        }

        /// <summary>Runs frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                HeadlessRuntime.RunFrame();
            }
        }

        /// <summary>Runs ceil(seconds / FrameTime) frames.</summary>
        public static void Run(float seconds)
        {
            Step((int)Math.Ceiling(seconds / FrameTime - 1e-4));
        }

        /// <summary>Moves the pointer over world (x, y).</summary>
        public static void Pointer(float x, float y)
        {
            Input.SetPointer(x, y);
        }

        /// <summary>The button goes down (the edge is seen in the next frame).</summary>
        public static void Press(int button = 0)
        {
            Input.Queue(Input.Button(button), true);
        }

        public static void Release(int button = 0)
        {
            Input.Queue(Input.Button(button), false);
        }

        /// <summary>Pointer(x, y); Press(); Step(); Release(); Step().</summary>
        public static void Click(float x, float y)
        {
            Pointer(x, y);
            Press();
            Step();
            Release();
            Step();
        }

        public static void KeyDown(KeyCode key)
        {
            Input.Queue((int)key, true);
        }

        public static void KeyUp(KeyCode key)
        {
            Input.Queue((int)key, false);
        }

        /// <summary>KeyDown; Step; KeyUp; Step.</summary>
        public static void Key(KeyCode key)
        {
            KeyDown(key);
            Step();
            KeyUp(key);
            Step();
        }
    }
}
