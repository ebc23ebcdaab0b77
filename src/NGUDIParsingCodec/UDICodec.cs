/*
 * Reads the codec definition file into a global data set per version, and converts the UDI parsing
 * settings of a UDIParsingParaCat to and from the hex buffer. Encode and Decode must keep the same
 * field order. Decode looks up every standard, field, modifier and separator by value in the
 * category's global data, so that data must come from the same definition as the buffer.
 * ReadFields and ParseEnum build the field lists both sides rely on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using NGMDFCodec;
using NGSolutionGlobals;

namespace NGUDIParsingCodec
{
    /// <summary>
    /// UDI parsing: the versions of the codec definition and the UDI buffer (parameter 834).
    /// Buffer: 'U', the settings, then each standard with its fields; "0x00 " when no standard is set.
    /// </summary>
    public static class UDICodec
    {
        private const byte Marker = 0x55;

        /// <summary>Whether each buffer made is also written to the application's Scripts folder.</summary>
        public static bool EnableSavingFlexiScript { get; set; }

        public static Dictionary<string, IUDIParsingGlobalData> LoadUDIDataSetVersions(string codecDefinitionFile)
        {
            // Keyed by the three version texts joined with "/"; for example, udi "1", flexiscript
            // "2" and buildblocks "3" give "1/2/3". If a key repeats, the last version element
            // wins.
            Dictionary<string, IUDIParsingGlobalData> versions = new Dictionary<string, IUDIParsingGlobalData>();
            XmlDocument definition = new XmlDocument();
            definition.Load(codecDefinitionFile);
            foreach (XmlElement version in definition.SelectNodes("/udi-codec-def/version"))
            {
                UDIParsingGlobalData globalData = new UDIParsingGlobalData
                {
                    UDIVersionInfo = new UDIVersionInfo
                    {
                        Version = version.GetAttribute("udi"),
                        FlexiScriptVersion = version.GetAttribute("flexiscript"),
                        BuildBlocksVersion = version.GetAttribute("buildblocks")
                    }
                };
                foreach (XmlElement standard in version.SelectNodes("standard"))
                {
                    // Standards start disabled. DataSet holds all their field elements and
                    // DefaultFields only those marked default='true', so a default field appears
                    // in both lists.
                    globalData.UDIStandards.Add(new UDIStandard(false, false, standard.GetAttribute("name"), standard.GetAttribute("display-name"),
                        standard.GetAttribute("attribute"), ReadFields(standard, "field"), ReadFields(standard, "field[@default='true']")));
                }
                globalData.CommonFormats.DateFormats = ReadFields(version, "date-format");
                globalData.CommonFormats.DateSeperators = ReadFields(version, "date-separator");
                globalData.CommonFormats.GRAIFormats = ReadFields(version, "grai-format");
                globalData.CommonFormats.FieldSeperators = ReadFields(version, "field-separator");
                versions[string.Join("/", globalData.UDIVersionInfo.Version, globalData.UDIVersionInfo.FlexiScriptVersion,
                    globalData.UDIVersionInfo.BuildBlocksVersion)] = globalData;
            }
            return versions;
        }

        public static string UdiDomToUdiBuffer(UDIParsingParaCat udiParaCat)
        {
            string buffer = Encode(udiParaCat);
            if (EnableSavingFlexiScript)
            {
                MDFCodec.SaveScript("UDI", buffer);
            }
            return buffer;
        }

        internal static string Encode(UDIParsingParaCat udiParaCat)
        {
            // Also true when there are no standards at all, since All returns true on an empty
            // collection.
            if (udiParaCat.ParsingStandards.Values.All(o => !o.IsEnabled && o.DataSet.Count == 0))
            {
                return MDFCodec.EmptyBuffer;
            }
            HexBuffer hex = new HexBuffer();
            hex.Add(Marker);
            // Written with the invariant culture, so 1.5 is always "1.5" and Decode can read it
            // back under any machine locale.
            hex.AddText(udiParaCat.SessionTimeOut.ToString(CultureInfo.InvariantCulture));
            hex.AddText(udiParaCat.PrioritizationTime.ToString(CultureInfo.InvariantCulture));
            // Packs two flags into one value: bit 1 for the number and bit 2 for the parenthesis,
            // so both set gives 3.
            hex.Add((udiParaCat.IncludeNumberInAI ? 1 : 0) | (udiParaCat.IncludeParanthesisInAI ? 2 : 0));
            hex.Add(udiParaCat.ReplaceDecimalPointsValue);
            hex.Add(udiParaCat.DiscardBarcodesNotMatchingWithUdiRuleValue);
            // The count comes before the standards so Decode knows how many to read.
            hex.Add(udiParaCat.ParsingStandards.Count);
            // Sorted by key so the same settings always produce the same buffer.
            foreach (KeyValuePair<int, UDIStandard> standard in udiParaCat.ParsingStandards.OrderBy(o => o.Key))
            {
                hex.Add(standard.Key);
                hex.AddText(standard.Value.AttributeID);
                hex.Add(standard.Value.IsEnabled ? 1 : 0);
                hex.Add(standard.Value.DataSet.Count);
                foreach (UDIParsingField field in standard.Value.DataSet)
                {
                    hex.Add((int)field.FieldCategory);
                    hex.AddText(field.FieldValue);
                    hex.Add((int)field.FieldType);
                    // A missing modifier or separator is written as empty text, and a missing
                    // pause as 0; Decode reads empty text back as no object.
                    hex.AddText(field.FieldModifier == null ? "" : field.FieldModifier.FieldValue);
                    hex.AddText(field.Seperator == null ? "" : field.Seperator.FieldValue);
                    hex.AddWord(field.PauseSeperator == null ? 0 : field.PauseSeperator.CurrentValue);
                }
            }
            return hex.ToString();
        }

        /// <summary>Reads a buffer made by <see cref="Encode"/> into the category; throws when it cannot.</summary>
        internal static void Decode(string buffer, UDIParsingParaCat udiParaCat)
        {
            HexBuffer hex = new HexBuffer(buffer);
            // A mismatch or any later read failure throws. Settings read before a failure stay set
            // on udiParaCat, while ParsingStandards is replaced only at the very end.
            if (hex.Read() != Marker)
            {
                throw new InvalidDataException("Not a UDI buffer.");
            }
            // udiParaCat.GlobalData must already be set.
            UDICommonFormats formats = udiParaCat.GlobalData.CommonFormats;
            udiParaCat.SessionTimeOut = double.Parse(hex.ReadText(), CultureInfo.InvariantCulture);
            udiParaCat.PrioritizationTime = double.Parse(hex.ReadText(), CultureInfo.InvariantCulture);
            int flags = hex.Read();
            udiParaCat.IncludeNumberInAI = (flags & 1) != 0;
            udiParaCat.IncludeParanthesisInAI = (flags & 2) != 0;
            udiParaCat.ReplaceDecimalPointsValue = hex.Read();
            udiParaCat.DiscardBarcodesNotMatchingWithUdiRuleValue = hex.Read();
            Dictionary<int, UDIStandard> standards = new Dictionary<int, UDIStandard>();
            for (int standardCount = hex.Read(); standardCount > 0; standardCount--)
            {
                int key = hex.Read();
                string attributeID = hex.ReadText();
                // Only the value 1 counts as enabled.
                bool isEnabled = hex.Read() == 1;
                // Single throws unless exactly one known standard has this attribute ID.
                UDIStandard definition = udiParaCat.GlobalData.UDIStandards.Single(o => o.AttributeID == attributeID);
                List<UDIParsingField> fields = new List<UDIParsingField>();
                for (int fieldCount = hex.Read(); fieldCount > 0; fieldCount--)
                {
                    GlobalEnumerations.UDIFieldCategory category = (GlobalEnumerations.UDIFieldCategory)hex.Read();
                    // Separator fields come from the common separators and all others from the
                    // standard's own fields; a value that is not found makes Find throw.
                    UDIParsingField field = Find(category == GlobalEnumerations.UDIFieldCategory.SEPERATOR_FIELD ?
                        formats.FieldSeperators : definition.DataSet, hex.ReadText());
                    field.FieldType = (GlobalEnumerations.UDIFieldType)hex.Read();
                    string modifier = hex.ReadText();
                    string separator = hex.ReadText();
                    int pause = hex.ReadWord();
                    if (modifier != "")
                    {
                        // GRAI fields take their modifier from the GRAI formats; all others take
                        // it from the date formats.
                        field.FieldModifier = Find(field.FieldType == GlobalEnumerations.UDIFieldType.GRAI ? formats.GRAIFormats : formats.DateFormats, modifier);
                    }
                    if (separator != "")
                    {
                        field.Seperator = Find(formats.DateSeperators, separator);
                    }
                    // A pause is applied only when the matched definition field has a pause
                    // object; otherwise the value read is dropped.
                    if (field.PauseSeperator != null)
                    {
                        field.PauseSeperator.CurrentValue = pause;
                    }
                    // Indexes are renumbered by position in the decoded list.
                    field.Index = fields.Count;
                    fields.Add(field);
                }
                // Name, display name and defaults come from the definition, not from the buffer.
                standards.Add(key, new UDIStandard(isEnabled, false, definition.Name, definition.DisplayName, attributeID, fields, definition.DefaultFields));
            }
            udiParaCat.ParsingStandards = standards;
        }

        private static UDIParsingField Find(List<UDIParsingField> fields, string value)
        {
            // Throws InvalidOperationException when no field has the value; otherwise returns
            // ShallowCopy of the first match.
            return fields.First(o => o.FieldValue == value).ShallowCopy();
        }

        private static List<UDIParsingField> ReadFields(XmlElement parent, string name)
        {
            List<UDIParsingField> fields = new List<UDIParsingField>();
            foreach (XmlElement element in parent.SelectNodes(name))
            {
                fields.Add(new UDIParsingField
                {
                    Index = fields.Count,
                    FieldValue = element.GetAttribute("value"),
                    FieldCategory = ParseEnum<GlobalEnumerations.UDIFieldCategory>(element.GetAttribute("category")),
                    FieldType = ParseEnum<GlobalEnumerations.UDIFieldType>(element.GetAttribute("type")),
                    PauseSeperator = element.HasAttribute("pause") ? new UDIPauseSeperator { CurrentValue = int.Parse(element.GetAttribute("pause")) } : null
                });
            }
            return fields;
        }

        private static T ParseEnum<T>(string text) where T : struct
        {
            // An empty attribute gives the enum's default; any other text must match a member name
            // exactly or Enum.Parse throws.
            return text == "" ? default(T) : (T)Enum.Parse(typeof(T), text);
        }
    }
}
