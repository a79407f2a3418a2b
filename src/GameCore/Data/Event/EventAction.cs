using ScriptableObjectArchitecture;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using static InventoryPanel;
using StandardAssets.Characters.Physics;
using StandardAssets.Characters.Physics.Extension;
using GameCore.Define;
using GameCore.Define.Logic;
using GameCore.Define.ScriptiableObject;
using GameCore.Define.Event;
using GameCore.Define.Event.EventActionData;
using GameCore.Define.Battle;
using GameCore.Data.RouletteTheme;
using TMPro;
using GameCore;

namespace GameCore.Data.Event
{
    /// <summary>
    /// Base for serialized event actions. The base methods neither read nor write data, so each
    /// subclass overrides them for its own fields.
    /// </summary>
    public abstract class EventAction : IXNodeSelialized
    {
        protected EventAction()
        {

        }
        /// <summary>
        /// The setter is private and nothing here assigns it, so it stays 0 in this class.
        /// </summary>
        public int SequenceID { get; private set; }
        public virtual void ApplyNode(XElement element)
        {

        }

        /// <summary>
        /// Writes only an empty element with the given name.
        /// </summary>
        public virtual XElement CreateNode(string nodename)
        {
            return new XElement(nodename);
        }
    }
}
