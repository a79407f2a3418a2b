/*
 * A queued event entry holds an event name, NPC and applicant GUIDs and a third-party string as
 * public fields. CreateNode writes each one to a child element of the same name, and ApplyNode
 * reads them back.
 */
using System.Xml.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using GameCore.Define;
using GameCore.Data.Event;
using TMPro;
using GameCore;

namespace GameCore.Data
{
    public class EventQueItem : IXNodeSelialized
    {
        public string EventName = string.Empty;
        public System.Guid NpcGuid = System.Guid.Empty;
        public string ThirdParty = string.Empty;
        public System.Guid ApplicantGuid = System.Guid.Empty;

        public EventQueItem()
        {
        }
        /// <summary>
        /// All four children must be present. A missing one makes Element return null and Value
        /// throw, and fields assigned before it are already changed.
        /// </summary>
        public void ApplyNode(XElement element)
        {
            this.EventName = element.Element("EventName").Value;
            // Guid.Parse throws FormatException on malformed text. The default Guid.ToString
            // format written by CreateNode parses back.
            this.NpcGuid = System.Guid.Parse(element.Element("NpcGuid").Value);
            this.ThirdParty = element.Element("ThirdParty").Value;
            this.ApplicantGuid = System.Guid.Parse(element.Element("ApplicantGuid").Value);
        }

        public XElement CreateNode(string nodename)
        {
            return new XElement(nodename,
                new XElement("EventName", this.EventName),
                new XElement("NpcGuid", NpcGuid.ToString()),
                new XElement("ThirdParty", ThirdParty),
                new XElement("ApplicantGuid", ApplicantGuid.ToString()));
        }
    }
}
