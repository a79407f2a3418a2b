/*
 * Saves objects that can turn themselves into an XML element to a file, either AES-encrypted or as
 * plain text, and loads them back by building a new instance and handing it the root element. Both
 * encrypted methods get their key and IV from CreateAes, which uses a fixed-seed generator, so a
 * file written by WriteTo can be read by ReadFrom in a later session. Writers wrap the object's
 * element in a single-root document and stream it through an XmlWriter. Readers load the whole
 * document before calling Parse.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Security.Cryptography;


using GameCore.Define;

namespace GameCore.Data
{
    public static class XNodeSelalizer
    {
        /// <summary>
        /// Changing this seed changes the key and IV, and files written earlier can then no longer
        /// be read by ReadFrom.
        /// </summary>
        private const int PassSeed = 12345;


        /// <summary>
        /// Every call yields the same key and IV: key bytes are drawn first and IV bytes second
        /// from a generator seeded with PassSeed, and the instance's default lengths set how many
        /// bytes each gets.
        /// </summary>
        private static AesManaged CreateAes()
        {
            AesManaged aes = new AesManaged();
            System.Random r = new System.Random(PassSeed);
            byte[] bk = aes.Key;
            r.NextBytes(bk);
            aes.Key = bk;

            byte[] biv = aes.IV;
            r.NextBytes(biv);
            aes.IV = biv;

            return aes;
        }

        public static void WriteTo(this IXNodeSelialized data, FileInfo to)
        {
            if (!to.Directory.Exists)
            {
                to.Directory.Create();
            }
            // The file must be deleted first because the stream below opens with
            // FileMode.CreateNew, which fails when the file already exists.
            if (to.Exists) { to.Delete(); }



            XDocument doc = new XDocument(new XElement[] { data.CreateNode(GlobalConfiglation.XmlRootNodeName) });

            // The CryptoStream has no using of its own. Disposing the StreamWriter closes it, and
            // that writes the final padded block before the file closes.
            using (FileStream fs = new FileStream(to.FullName, FileMode.CreateNew, FileAccess.Write))
            using (StreamWriter sw = new StreamWriter(new CryptoStream(fs, CreateAes().CreateEncryptor(), CryptoStreamMode.Write), GlobalConfiglation.DefaultEncoding))
            using (XmlWriter xw = XmlWriter.Create(sw, GlobalConfiglation.XmlExportSettings))
            {
                doc.WriteTo(xw);
            }
        }

        public static void WriteToPlain(this IXNodeSelialized data, FileInfo to)
        {
            if (!to.Directory.Exists)
            {
                to.Directory.Create();
            }
            if (to.Exists) { to.Delete(); }



            XDocument doc = new XDocument(new XElement[] { data.CreateNode(GlobalConfiglation.XmlRootNodeName) });

            using (FileStream fs = new FileStream(to.FullName, FileMode.CreateNew, FileAccess.Write))
            using (StreamWriter sw = new StreamWriter(fs, GlobalConfiglation.DefaultEncoding))
            using (XmlWriter xw = XmlWriter.Create(sw, GlobalConfiglation.XmlExportSettings))
            {
                doc.WriteTo(xw);
            }
        }


        public static T ReadFrom<T>(FileInfo from) where T : IXNodeSelialized, new()
        {
            XDocument doc = null;

            using (FileStream fs = new FileStream(from.FullName, FileMode.Open, FileAccess.Read))
            using (StreamReader sr = new StreamReader(new CryptoStream(fs, CreateAes().CreateDecryptor(), CryptoStreamMode.Read), GlobalConfiglation.DefaultEncoding))
            using (XmlReader xr = XmlReader.Create(sr))
            {
                doc = XDocument.Load(xr);
            }

            return Parse<T>(doc.Root);
        }

        public static T ReadFromPlain<T>(FileInfo from) where T : IXNodeSelialized, new()
        {
            XDocument doc = null;

            using (FileStream fs = new FileStream(from.FullName, FileMode.Open, FileAccess.Read))
            using (StreamReader sr = new StreamReader(fs, GlobalConfiglation.DefaultEncoding))
            using (XmlReader xr = XmlReader.Create(sr))
            {
                doc = XDocument.Load(xr);
            }

            return Parse<T>(doc.Root);
        }


        // 広告XmlからのParse用
        public static T ReadFrom<T>(string text) where T : IXNodeSelialized, new()
        {
            XDocument doc = null;
            using (StringReader sr = new StringReader(text))
            using (XmlReader xr = XmlReader.Create(sr))
            {
                doc = XDocument.Load(xr);
            }
            return Parse<T>(doc.Root);
        }

        /// <summary>
        /// The element's name is not checked against XmlRootNodeName. ApplyNode alone decides how
        /// the new instance is filled.
        /// </summary>
        public static T Parse<T>(XElement node) where T : IXNodeSelialized, new()
        {
            T data = new T();
            data.ApplyNode(node);
            return data;
        }
    }
}
