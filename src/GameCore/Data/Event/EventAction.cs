/*
 * Abstract base for event actions that serialize to XML: by default ApplyNode ignores the element
 * and CreateNode writes an empty element with the given name.
 */
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using GameCore.Define;
using TMPro;
using GameCore;

namespace GameCore.Data.Event
{
    public abstract class EventAction : IXNodeSelialized
    {
        protected EventAction()
        {

        }
        public int SequenceID { get; private set; }
        public virtual void ApplyNode(XElement element)
        {

        }

        public virtual XElement CreateNode(string nodename)
        {
            return new XElement(nodename);
        }
    }
}
