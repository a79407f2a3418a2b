/*
 * Holds trait definitions and reads and writes them as XML at three levels: one effect, one named
 * trait with its effects, and the whole set keyed by name. LoadAsset builds the set from a Unity
 * text resource. RandomCharacteristics draws trait names from a shuffle. It takes up to two of
 * them freely and then adds traits of opposite sign until the summed UtilityIndex is within -1..1.
 * A flag limits 下戸 and ウワバミ once either one is taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using UnityEngine;

using GameCore.Data.Characteristic;
using GameCore.Define;
using Util;

namespace GameCore.Data.Characteristic
{
    public class CharacteristicEffectParam : IXNodeSelialized
    {
        public CharacteristicEffectParam(string augment
            , float value
            , ValueEffectTrigger trigger
            , ValueChangedEffectParam param
            , ValueEffectTarget target
         )
        {
            Augment = augment;
            Value = value;
            Trigger = trigger;
            Param = param;
            Target = target;
        }

        public CharacteristicEffectParam(XElement elem)
        {
            this.ApplyNode(elem);
        }

        /// <summary>
        /// 参照先属性
        /// </summary>
        public string Augment { get; private set; }

        /// <summary>
        /// 効果値
        /// </summary>
        public float Value { get; private set; }
        /// <summary>
        /// 効果トリガ
        /// </summary>
        public ValueEffectTrigger Trigger { get; private set; }

        /// <summary>
        /// 効果パラメータ
        /// </summary>
        public ValueChangedEffectParam Param { get; private set; }

        /// <summary>
        /// 効果対象(参照・永続)
        /// </summary>
        public ValueEffectTarget Target { get; private set; }

        public void ApplyNode(XElement element)
        {
            Augment = element.Element("Augment").Value;
            // The invariant culture makes the decimal point read the same on any system locale.
            Value = float.Parse(element.Element("Value").Value, System.Globalization.CultureInfo.InvariantCulture);
            // The enums are stored as byte values, matching the casts in CreateNode; text over 255
            // or text that is not a number makes byte.Parse throw.
            Trigger = (ValueEffectTrigger)byte.Parse(element.Element("Trigger").Value);
            Param = (ValueChangedEffectParam)byte.Parse(element.Element("Param").Value);
            Target = (ValueEffectTarget)byte.Parse(element.Element("Target").Value);
        }

        public XElement CreateNode(string nodename)
        {
            return new XElement(nodename
                , new XElement("Augment", this.Augment)
                , new XElement("Value", this.Value)
                , new XElement("Trigger", (byte)this.Trigger)
                , new XElement("Param", (byte)this.Param)
                , new XElement("Target", (byte)this.Target)
                );
        }
    }
}

namespace GameCore.Data.Characteristic
{
    public class CharacteristicParam : IXNodeSelialized, INamedEntity
    {
        public CharacteristicParam() { }

        public CharacteristicParam(string name
            , string flavor
            , string[] effectDetails
            , CharacteristicEffectParam[] effects
            , int utilityIndex
         )
        {
            Name = name;
            Flavor = flavor;
            EffectDetails = effectDetails;
            Effects = effects;
            UtilityIndex = utilityIndex;
        }

        public string Name { get; private set; }

        public string Flavor { get; private set; }

        public string[] EffectDetails { get; private set; }

        public CharacteristicEffectParam[] Effects { get; private set; }

        public int UtilityIndex { get; private set; }

        /// <summary>
        /// Name comes from an attribute, and each Effects child becomes one effect. EffectDetails
        /// is neither read here nor written by CreateNode.
        /// </summary>
        public void ApplyNode(XElement element)
        {
            this.Name = element.Attribute("Name").Value;
            this.UtilityIndex = int.Parse(element.Element("UtilityIndex").Value);
            this.Flavor = element.Element("Flavor").Value;
            this.Effects = element.Elements("Effects").Select(e => new CharacteristicEffectParam(e)).ToArray();
        }

        public XElement CreateNode(string nodename)
        {
            return new XElement(nodename
                , new XAttribute("Name", this.Name)
                , new XElement("Flavor", this.Flavor)
                , new XElement("UtilityIndex", UtilityIndex)
                , this.Effects.Select(e => e.CreateNode("Effects"))
            );
        }
    }
}

namespace GameCore.Data.Characteristic
{
    public class Characteristics : IXNodeSelialized
    {
        public Characteristics()
        {
            this.Params = new Dictionary<string, CharacteristicParam>();
        }

        public Characteristics(IEnumerable<CharacteristicParam> Params)
        {
            // Keyed by Name, so two traits with the same name make ToDictionary throw.
            this.Params = Params.ToDictionary(e => e.Name, e => e);
        }

        public Dictionary<string, CharacteristicParam> Params { get; private set; }

        public void ApplyNode(XElement element)
        {

            // Replaces the whole dictionary; a repeated Name throws here too.
            this.Params = element.Elements("Params").Select(XNodeSelalizer.Parse<CharacteristicParam>).ToDictionary(e => e.Name, e => e);
        }

        public XElement CreateNode(string nodename)
        {
            return new XElement(nodename
                , this.Params.Select(e => e.Value.CreateNode("Params"))
            );

        }

        /// <summary>
        /// If the resource is missing, the as-cast gives null and reading text throws.
        /// </summary>
        public static Characteristics LoadAsset()
        {
            return XNodeSelalizer.Parse<Characteristics>(
                XDocument.Parse((Resources.Load(GlobalConfiglation.CharacteristicXmlFile) as TextAsset).text).Root
                );

        }

        public string[] RandomCharacteristics()
        {
            // Random.Range with ints excludes its upper bound, so this is 0..3. The next line maps
            // it to 0, 1, 1 or 2, so one free pick is twice as likely as none or two.
            var length = UnityEngine.Random.Range(0, 4);
            int i = 0;
            int indexValue = 0;
            var drunkenSrf = true;

            if (length > 1) length--;   //1、2のとき、0、1にしてあげる所要が無い

            // Ordering by a new Guid for each item gives a random order on every call.
            var suffled = from e in this.Params.Select(e => e.Value).ToList()
                          orderby Guid.NewGuid()
                          select e;
            var result = new List<string>();


            foreach (var param in suffled)
            {

                // i counts every trait visited, so the first length traits of the shuffle are the
                // free picks. A 下戸 or ウワバミ blocked here falls through to the balancing checks.
                if (i++ < length)
                {
                    if ((param.Name != "下戸" && param.Name != "ウワバミ") || drunkenSrf)
                    {
                        result.Add(param.Name);
                        indexValue += param.UtilityIndex;
                        if (param.Name == "下戸" || param.Name == "ウワバミ") drunkenSrf = false;
                        continue;
                    }
                }

                // With no free picks the sum is 0, so the loop stops at the first trait and
                // returns an empty array. The loop can also run out of traits while the sum is
                // still outside the range.
                if ((indexValue >= -1 && indexValue <= 1) || result.Count() == 4)
                {
                    break;
                }
                else if (indexValue < 0 && param.UtilityIndex > 0)
                {
                    // A +1 trait is taken only while half the gap to +1 is smaller than the slots
                    // left below six. Example: after a free pick of -2, (1+2)/2 = 1 < 5, so it is
                    // added, the sum becomes -1 and the next pass stops.
                    if (param.UtilityIndex > 1 || (1 - indexValue) / 2 < 6 - result.Count())
                    {
                        if (param.Name != "ウワバミ" || drunkenSrf)
                        {
                            result.Add(param.Name);
                            indexValue += param.UtilityIndex;
                            if (param.Name == "下戸" || param.Name == "ウワバミ") drunkenSrf = false;
                        }
                    }
                }
                else if (indexValue > 0 && param.UtilityIndex < 0)
                {
                    // Mirror of the branch above for a positive sum: only negative traits are
                    // taken.
                    if (param.UtilityIndex < -1 || (1 + indexValue) / 2 < 6 - result.Count())
                    {
                        if (param.Name != "下戸" || drunkenSrf)
                        {
                            result.Add(param.Name);
                            indexValue += param.UtilityIndex;
                            if (param.Name == "下戸" || param.Name == "ウワバミ") drunkenSrf = false;
                        }
                    }
                }
            }
            return result.ToArray();
        }
    }
}
