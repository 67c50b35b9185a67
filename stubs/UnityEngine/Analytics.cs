// Stand-in for the Unity engine: the analytics service, which only prints each event.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.Write("Analytics event: " + customEventName);
            foreach (KeyValuePair<string, object> item in eventData)
            {
                Console.Write(" " + item.Key + "=" + item.Value);
            }
            Console.WriteLine();
        }
    }
}
