/*
 * Abstract base whose only contract is that each derived event supplies its EventName.
 */
using GameCore.Define;

namespace GameCore.Logic.Event
{
    public abstract class EventBase
    {
        public abstract string EventName { get; }

        protected EventBase() { }
    }
}
