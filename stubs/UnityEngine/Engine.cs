// Stand-in for the Unity engine: the host's part (Awake, Start, frames, coroutines) and its services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        class Routine
        {
            public IEnumerator steps;
            public float resumeAt;
        }

        static List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
        static List<Routine> routines = new List<Routine>();
        static float time;

        // a new start of the game: no scene, no coroutines, nothing saved
        public static void Reset()
        {
            unstarted.Clear();
            routines.Clear();
            time = 0;
            PlayerPrefs.values.Clear();
        }

        // one frame: time moves on, new behaviours start, waiting coroutines resume
        public static void Frame()
        {
            time += Time.deltaTime;
            List<Routine> waiting = new List<Routine>(routines);
            foreach (MonoBehaviour behaviour in unstarted.ToArray())
            {
                if (behaviour.gameObject.activeSelf)
                {
                    unstarted.Remove(behaviour);
                    Call(behaviour, "Start");
                }
            }
            foreach (Routine routine in waiting)
            {
                if (routine.resumeAt <= time)
                {
                    routines.Remove(routine);
                    Resume(routine);
                }
            }
        }

        internal static void Add(MonoBehaviour behaviour)
        {
            if (behaviour == null)
            {
                return;
            }
            foreach (FieldInfo field in behaviour.GetType().GetFields())
            {
                Type type = field.FieldType;
                if (field.GetValue(behaviour) != null)
                {
                    continue;
                }
                if (type.IsArray)
                {
                    field.SetValue(behaviour, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(behaviour, Activator.CreateInstance(type));
                }
            }
            unstarted.Add(behaviour);
            Call(behaviour, "Awake");
        }

        internal static void Remove(MonoBehaviour behaviour)
        {
            unstarted.Remove(behaviour);
        }

        internal static void Run(IEnumerator steps)
        {
            Resume(new Routine { steps = steps });
        }

        static void Resume(Routine routine)
        {
            if (routine.steps.MoveNext())
            {
                WaitForSeconds wait = routine.steps.Current as WaitForSeconds;
                routine.resumeAt = wait == null ? time + Time.deltaTime : time + wait.seconds;
                routines.Add(routine);
            }
        }

        static void Call(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(behaviour, null);
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Frame time is fixed at 0.02 seconds in this stub, unlike Unity, where deltaTime is the
        /// measured length of the last frame, so coroutines here advance by exact equal steps.
        /// </summary>
        public static float deltaTime = 0.02f;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Preferences live only in this in-memory dictionary and vanish with the process, unlike
        /// Unity, which stores PlayerPrefs on disk across runs; Engine.Reset clears them.
        /// </summary>
        internal static Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key)
        {
            int value;
            values.TryGetValue(key, out value);
            return value;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    // the player's game service, a sign-in service: the report is printed and taken
    public static class Social
    {
        /// <summary>
        /// This stub always answers the callback with true after printing, unlike Unity, where the
        /// callback receives the platform service's actual result.
        /// </summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Console.WriteLine("Progress reported: " + achievementID + " " + progress);
            callback(true);
        }
    }
}
