/*
 * Declares a class whose only member is a public parameterless constructor.
 */
using UnityEngine;
using GameCore.Define;

namespace GameCore.Logic.Event
{
    /// <summary>
    /// イベント処理クラス
    /// </summary>
    public class EventProcessor
    {

        public EventProcessor() { }
    }
}
