/*
 * Holds an event's name and round-trips it through an XML element with a single Name child.
 */
using System.Xml.Linq;

namespace GameCore.Data.Event
{
    /// <summary>
    /// イベント内容
    /// </summary>
    public class EventData : IXNodeSelialized, INamedEntity
    {
        /// <summary>
        /// イベントデータ初期化
        /// </summary>
        public EventData()
        {

        }

        public string Name { get; private set; }

        public void ApplyNode(XElement element)
        {
            // If the element has no Name child, Element returns null and reading Value throws
            // NullReferenceException.
            this.Name = element.Element("Name").Value;
        }

        public XElement CreateNode(string nodename)
        {
            return new XElement(nodename,
                new XElement("Name", this.Name));
        }
    }
}
