// Stands in for Fungus's Flowchart: keeps the flowchart's string variables by name.
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    public class Flowchart : MonoBehaviour
    {
        readonly Dictionary<string, string> stringVariables = new Dictionary<string, string>();

        public void SetStringVariable(string key, string value)
        {
            stringVariables[key] = value;
        }

        public string GetStringVariable(string key)
        {
            return stringVariables.TryGetValue(key, out string value) ? value : string.Empty;
        }
    }
}
