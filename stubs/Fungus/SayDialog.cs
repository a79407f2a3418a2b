// Stands in for Fungus's SayDialog: each said line is printed as `name: line`.
using System;
using System.Collections;
using UnityEngine;

namespace Fungus
{
    public class SayDialog : MonoBehaviour
    {
        string characterName = string.Empty;

        public void SetCharacterName(string name, Color color)
        {
            characterName = name ?? string.Empty;
        }

        public IEnumerator DoSay(string text, bool clearPrevious, bool waitForInput, bool fadeWhenDone)
        {
            Console.WriteLine($"{characterName}: {text}");
            yield break;
        }
    }
}
