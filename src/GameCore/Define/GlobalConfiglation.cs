/*
 * Holds shared settings: data file names, the XML root name, UTF-8 encoding, XML writer settings
 * that indent only in the editor, a shared Random and two level formulas.
 */
using System.Xml;
using System.Text;

namespace GameCore.Define
{
    public static class GlobalConfiglation
    {
        public const string BaseXmlFile = "Base.xml";
        public const string SaveXmlFile = "Save.bin";

        public const string CharacteristicXmlFile = "UnShare/Define/Characteristic";

        public const string XmlRootNodeName = "root";

        public static readonly Encoding DefaultEncoding = Encoding.UTF8;		// UTF-8（BOMあり）



        public static int LvMath(float Exp)
        {
            // Exp is truncated to int before the division, and the result is capped at 15. For
            // example, 1000 gives 3, and 5000 gives 19, which is capped to 15.
            return (int)Exp / 256 <= 15 ? (int)Exp / 256 : 15;
        }

        public static int LvVic(float Exp)
        {
            // Uses the same formula with no cap, so 5000 gives 19.
            return (int)Exp / 256;
        }

        public static System.Random Random = new System.Random();

        //? Xmlのエクスポート設定
        public static readonly XmlWriterSettings XmlExportSettings = new XmlWriterSettings
        {
            IndentChars = "\t",     // インデントに使う文字
            Indent = UnityEngine.Application.isEditor,        // インデントする
        };

        public static readonly int[] HierarchySize = { 0, 2, 2, 4, 9, 0 };

    }
}
