using UnityEngine;
using System.Collections.Generic;

namespace MySync
{
    /// <summary>
    /// Keeps the root of every window built, in the order they were recorded; MyGui looks controls
    /// up in them.
    /// </summary>
    public static class DataSync
    {
        internal static List<Transform> s_listUI = new List<Transform>();

        public static void RecordUI(Transform trans)
        {
            s_listUI.Add(trans);
        }

        public static void RecordUI(Transform trans, bool b)
        {
            s_listUI.Add(trans);
        }
    }
}
