using System.Xml.Linq;

namespace GameCore.Data
{
    /// <summary>
    /// Data that saves itself as an XML element and reads itself back from one.
    /// </summary>
    public interface IXNodeSelialized
    {
        void ApplyNode(XElement element);

        XElement CreateNode(string nodename);
    }
}
