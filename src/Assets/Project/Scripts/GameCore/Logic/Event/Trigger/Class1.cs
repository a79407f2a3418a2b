/*
 * Declares an internal class with no members in the event trigger namespace.
 */
using UnityEngine;

namespace Assets.Project.Scripts.GameCore.Logic.Event.Trigger
{
    class Class1
    {
    }
}
