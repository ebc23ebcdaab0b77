/*
 * Turns a scanner's multicode settings (MDFParaCat) and UDI parsing settings (UDIParsingParaCat)
 * into XML elements, and reads the multicode XML back into a Scanner. CreateMulticodeXmlElemnt and
 * ExtractMulticodeFromFile are a matched pair. The element names, attribute names and numeric
 * encodings of booleans that one writes are exactly what the other looks up, so a change to either
 * must be mirrored in the other. Both builders create nodes through the given XmlDocument but only
 * return them, leaving the caller to decide where they are appended. Before writing rules, both
 * builders call RemoveEmptyRules or ReorderRules on their argument, so any change those calls make
 * stays on the caller's object after export.
 */
using System;
using System.Xml;
using System.Linq;
using NGSolutionGlobals;
using NGMDFCodec;
using System.Text.RegularExpressions;
using System.IO.Ports;
using System.ServiceProcess;

namespace NGApplicationManager
{
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
     XmlElement CreateMulticodeXmlElemnt(XmlDocument doc, MDFParaCat obj)
            {
                XmlElement ElemMulticode = doc.CreateElement("multicode");
                XmlAttribute Attributemulticode = doc.CreateAttribute("version");
                // Version, FSVersion and BuildBlksVersion land in the version, engine and code
                // attributes; ExtractMulticodeFromFile does not read these three back.
                Attributemulticode.InnerText = obj.GlobalData.Version;
                ElemMulticode.Attributes.Append(Attributemulticode);

                Attributemulticode = doc.CreateAttribute("engine");
                Attributemulticode.InnerText = obj.GlobalData.FSVersion;
                ElemMulticode.Attributes.Append(Attributemulticode);

                Attributemulticode = doc.CreateAttribute("code");
                Attributemulticode.InnerText = obj.GlobalData.BuildBlksVersion;
                ElemMulticode.Attributes.Append(Attributemulticode);

                XmlElement ElemParameter = doc.CreateElement("parameter");
                // This flag uses the opposite encoding from the other booleans: enabled is written
                // as -1 and disabled as 1. ExtractMulticodeFromFile tests for the text "-1", so
                // both sides must change together.
                ElemParameter.InnerText = (obj.PreferredSymbol.IsEnabled == true ? -1 : 1).ToString();
                Attributemulticode = doc.CreateAttribute("name");
                Attributemulticode.InnerText = "IsEnabledPreferredSymbol";
                ElemParameter.Attributes.Append(Attributemulticode);
                ElemMulticode.AppendChild(ElemParameter);

                ElemParameter = doc.CreateElement("parameter");
                // Written with plain ToString and read back with int.Parse, so the text must be
                // something int.Parse accepts.
                ElemParameter.InnerText = obj.PreferredSymbol.PriorotizationTime.ToString();
                Attributemulticode = doc.CreateAttribute("name");
                Attributemulticode.InnerText = "PriorotizationTime";
                ElemParameter.Attributes.Append(Attributemulticode);
                ElemMulticode.AppendChild(ElemParameter);

                ElemParameter = doc.CreateElement("parameter");
                // Here and for the next two flags, true is written as 1 and false as -1; the
                // reader treats any text other than "1" as false.
                ElemParameter.InnerText = (obj.IsAllBarcodesWithInSingleFrame == true ? 1 : -1).ToString();
                Attributemulticode = doc.CreateAttribute("name");
                Attributemulticode.InnerText = "IsAllBarcodesWithInSingleFrame";
                ElemParameter.Attributes.Append(Attributemulticode);
                ElemMulticode.AppendChild(ElemParameter);

                ElemParameter = doc.CreateElement("parameter");
                ElemParameter.InnerText = (obj.DiscardBarcodeNotWithInPatternMatch == true ? 1 : -1).ToString();
                Attributemulticode = doc.CreateAttribute("name");
                Attributemulticode.InnerText = "DiscardBarcodeNotWithInPatternMatch";
                ElemParameter.Attributes.Append(Attributemulticode);
                ElemMulticode.AppendChild(ElemParameter);

                ElemParameter = doc.CreateElement("parameter");
                ElemParameter.InnerText = (obj.PreferredSymbol.IsOverridenByMDF == true ? 1 : -1).ToString();
                Attributemulticode = doc.CreateAttribute("name");
                Attributemulticode.InnerText = "IsOverridenByMDF";
                ElemParameter.Attributes.Append(Attributemulticode);
                ElemMulticode.AppendChild(ElemParameter);

                ElemParameter = doc.CreateElement("parameter");
                // Stored under the name InterDecodeTimeOut although the value comes from
                // DecodeTimeMDF. The reader maps that name back with double.Parse, and both this
                // ToString and that Parse use the current culture's number format.
                ElemParameter.InnerText = (obj.DecodeTimeMDF).ToString();
                Attributemulticode = doc.CreateAttribute("name");
                Attributemulticode.InnerText = "InterDecodeTimeOut";
                ElemParameter.Attributes.Append(Attributemulticode);
                ElemMulticode.AppendChild(ElemParameter);


                // Preferred-symbol settings are grouped in their own child: selected barcode
                // types, allowed lengths and match strings, in that order.
                XmlElement ElemPreferredSymbol = doc.CreateElement("preferredsymbol");

                XmlElement ElemSelectedBarcodes = doc.CreateElement("barcodes");
                XmlElement ElemBarcode;
                foreach (BarcodeList brc in obj.PreferredSymbol.SelectedBarcodes)
                {
                    ElemBarcode = doc.CreateElement("barcode");
                    // Each barcode type is stored only by its MDFValue; the reader resolves it
                    // back to a BarcodeList by matching this text against GlobalData.BarcodeTypes.
                    ElemBarcode.InnerText = brc.MDFValue;
                    ElemSelectedBarcodes.AppendChild(ElemBarcode);
                }
                ElemPreferredSymbol.AppendChild(ElemSelectedBarcodes);

                XmlElement ElemBarcodeLength = doc.CreateElement("barcodelength");
                XmlAttribute BarcodeLengthSelection = doc.CreateAttribute("code-length-selection");
                // The selection mode goes into an attribute and each allowed length into its own
                // child, e.g. lengths 8 and 13 give <length>8</length><length>13</length>.
                BarcodeLengthSelection.InnerText = obj.PreferredSymbol.CodeLengthSelection.ToString();
                ElemBarcodeLength.Attributes.Append(BarcodeLengthSelection);
                foreach (int item in obj.PreferredSymbol.BarcodeLength)
                {
                    XmlElement element = doc.CreateElement("length");
                    element.InnerText = item.ToString();
                    ElemBarcodeLength.AppendChild(element);
                }
                ElemPreferredSymbol.AppendChild(ElemBarcodeLength);

                XmlElement ElemStringToMatch = doc.CreateElement("stringtomatch");
                XmlAttribute StringToMatchSelection = doc.CreateAttribute("string-to-match-selection");
                StringToMatchSelection.InnerText = obj.PreferredSymbol.StringToMatchSelection.ToString();
                ElemStringToMatch.Attributes.Append(StringToMatchSelection);
                XmlAttribute StringAt = doc.CreateAttribute("string-at");
                StringAt.InnerText = obj.PreferredSymbol.StringToMatchPosition.ToString();
                ElemStringToMatch.Attributes.Append(StringAt);
                foreach (string item in obj.PreferredSymbol.StringToMatch)
                {
                    XmlElement element = doc.CreateElement("string");
                    // Each match string is trimmed and stripped of every CR and LF before writing,
                    // so " AB\r\nC " becomes "AB\r\nC" and then "ABC". The reader adds the stored
                    // text unchanged, so the cleaned form is what comes back.
                    element.InnerText = Regex.Replace(item.Trim(), @"\n|\r", string.Empty);
                    ElemStringToMatch.AppendChild(element);
                }
                ElemPreferredSymbol.AppendChild(ElemStringToMatch);

                ElemMulticode.AppendChild(ElemPreferredSymbol);

                // The flag is always written as "True" or "False", forms Convert.ToBoolean accepts
                // on import. Rule sets are emitted only on the False branch, so a scanner with
                // undecodable rules exports no rules at all.
                if (obj.UndecodableRulesPresent == true)
                {
                    XmlElement ElemUndecodable = doc.CreateElement("undecodable-rules-available");
                    ElemUndecodable.InnerText = "True";
                    ElemMulticode.AppendChild(ElemUndecodable);
                }
                else
                {
                    XmlElement ElemUndecodable = doc.CreateElement("undecodable-rules-available");
                    ElemUndecodable.InnerText = "False";
                    ElemMulticode.AppendChild(ElemUndecodable);

                    // RemoveEmptyRules runs on the caller's obj before the rule sets are walked,
                    // so whatever it changes persists on that object after export, not just in the
                    // XML.
                    obj.RemoveEmptyRules();

                    // Rule sets are written in the order RuleSets.Values yields them. The reader
                    // later pairs each <rulesets> element with a rule set by the element's
                    // position, not by its index attribute.
                    foreach (MDFRuleSet set in obj.RuleSets.Values)
                    {
                        XmlElement ElemRuleSets = doc.CreateElement("rulesets");

                        XmlAttribute attrRuleSet = doc.CreateAttribute("index");
                        attrRuleSet.InnerText = set.Index.ToString();
                        ElemRuleSets.Attributes.Append(attrRuleSet);

                        attrRuleSet = doc.CreateAttribute("name");
                        attrRuleSet.InnerText = set.Name;
                        ElemRuleSets.Attributes.Append(attrRuleSet);

                        attrRuleSet = doc.CreateAttribute("custom-name");
                        // Custom name, prefix and suffix go through
                        // MDFCodec.ConvertStringToHexBytes. The reader reverses this with
                        // ConvertHexBytesToString, and only when the attribute exists.
                        attrRuleSet.InnerText = MDFCodec.ConvertStringToHexBytes(set.CustomName);
                        ElemRuleSets.Attributes.Append(attrRuleSet);

                        attrRuleSet = doc.CreateAttribute("prefix");
                        attrRuleSet.InnerText = MDFCodec.ConvertStringToHexBytes(set.Prefix);
                        ElemRuleSets.Attributes.Append(attrRuleSet);

                        attrRuleSet = doc.CreateAttribute("suffix");
                        attrRuleSet.InnerText = MDFCodec.ConvertStringToHexBytes(set.Suffix);
                        ElemRuleSets.Attributes.Append(attrRuleSet);

                        attrRuleSet = doc.CreateAttribute("enable");
                        // Enable is written as "1" or "0" and read back by comparing with "1".
                        attrRuleSet.InnerText = (set.IsEnabled == true) ? "1" : "0";
                        ElemRuleSets.Attributes.Append(attrRuleSet);

                        foreach (MDFRule rule in set.Rules)
                        {
                            XmlElement ElemRule = doc.CreateElement("rule");

                            XmlAttribute attrRule = doc.CreateAttribute("index");
                            attrRule.InnerText = rule.Index.ToString();
                            ElemRule.Attributes.Append(attrRule);

                            attrRule = doc.CreateAttribute("name");
                            attrRule.InnerText = rule.Name;
                            ElemRule.Attributes.Append(attrRule);

                            attrRule = doc.CreateAttribute("pattern-match");
                            // PatternMatch is written with ToString and read with
                            // Convert.ToBoolean, so its text must be a form like "True" or
                            // "False".
                            attrRule.InnerText = rule.PatternMatch.ToString();
                            ElemRule.Attributes.Append(attrRule);

                            attrRule = doc.CreateAttribute("output-if-match");
                            attrRule.InnerText = rule.OutputIfMatch.ToString();
                            ElemRule.Attributes.Append(attrRule);

                            attrRule = doc.CreateAttribute("output-if-no-match");
                            attrRule.InnerText = rule.OutputIfNotMatch.ToString();
                            ElemRule.Attributes.Append(attrRule);

                            // The outer barcode, length and string-match variables are reused for
                            // each rule's own copies of those three blocks, built the same way as
                            // for the preferred symbol.
                            ElemSelectedBarcodes = doc.CreateElement("barcodes");
                            foreach (BarcodeList brc in rule.SelectedBarcodes)
                            {
                                ElemBarcode = doc.CreateElement("barcode");
                                ElemBarcode.InnerText = brc.MDFValue;
                                ElemSelectedBarcodes.AppendChild(ElemBarcode);

                            }
                            ElemRule.AppendChild(ElemSelectedBarcodes);

                             ElemBarcodeLength = doc.CreateElement("barcodelength");
                            BarcodeLengthSelection = doc.CreateAttribute("code-length-selection");
                            BarcodeLengthSelection.InnerText = rule.CodeLengthSelection.ToString();
                            ElemBarcodeLength.Attributes.Append(BarcodeLengthSelection);
                            foreach (int item in rule.BarcodeLength)
                            {
                                XmlElement element = doc.CreateElement("length");
                                element.InnerText = item.ToString();
                                ElemBarcodeLength.AppendChild(element);
                            }
                            ElemRule.AppendChild(ElemBarcodeLength);


                            ElemStringToMatch = doc.CreateElement("stringtomatch");
                            StringToMatchSelection = doc.CreateAttribute("string-to-match-selection");
                            StringToMatchSelection.InnerText = rule.StringToMatchSelection.ToString();
                            ElemStringToMatch.Attributes.Append(StringToMatchSelection);
                            StringAt = doc.CreateAttribute("string-at");
                            StringAt.InnerText = rule.StringToMatchPosition.ToString();
                            ElemStringToMatch.Attributes.Append(StringAt);
                            foreach (string item in rule.StringToMatch)
                            {
                                XmlElement element = doc.CreateElement("string");
                                element.InnerText = Regex.Replace(item.Trim(), @"\n|\r", string.Empty);
                                ElemStringToMatch.AppendChild(element);
                            }
                            ElemRule.AppendChild(ElemStringToMatch);

                            // Actions are written in MDFActions order, each as one <action>
                            // element carrying its mdf-tag attribute and its value as text.
                            XmlElement ElemActions = doc.CreateElement("actions");

                            foreach (MDFAction act in rule.MDFActions)
                            {
                                XmlElement ElemAction = doc.CreateElement("action");

                                XmlAttribute attrmdftag = doc.CreateAttribute("mdf-tag");
                                attrmdftag.InnerText = act.MDFTag;
                                ElemAction.Attributes.Append(attrmdftag);

                                // ElemActionValue is the same node as ElemAction, so the value
                                // becomes the action element's own inner text beside its mdf-tag
                                // attribute.
                                XmlElement ElemActionValue = ElemAction;

                                // Non-string actions store CurrentValue. String actions join every
                                // entry of CurrentStringValueList with no separator, so ["AB",
                                // "CD"] is written as "ABCD" and read back as the single entry
                                // "ABCD".
                                if (act.DataType.ToUpper() != "STRING")
                                    ElemActionValue.InnerText = act.CurrentValue.ToString();
                                else
                                    ElemActionValue.InnerText = act.CurrentStringValueList.Aggregate(string.Empty, (current, s) => current + s);


                                ElemActions.AppendChild(ElemAction);

                            }

                            ElemRule.AppendChild(ElemActions);

                            ElemRuleSets.AppendChild(ElemRule);
                        }
                        // The <rulesets> element is attached only after all its rules are built,
                        // so the rule order inside it follows set.Rules.
                        ElemMulticode.AppendChild(ElemRuleSets);
                    }
                }
                return ElemMulticode;
            }

            /// <summary>
            /// Reads a &lt;multicode&gt; node back into returnScanner.MDFParameterCat, filling
            /// parameters, preferred-symbol settings and rules into the scanner's existing objects.
            /// A null node returns at once and leaves the scanner untouched. Most numeric text goes
            /// through int.Parse or double.Parse, so malformed values throw a FormatException
            /// instead of being skipped. Action values are the exception and fall back to 0. The
            /// method never reassigns returnScanner; it only changes the object it refers to.
            /// </summary>
            public void ExtractMulticodeFromFile(XmlNode multicode, ref Scanner returnScanner)
            {
                XmlNode Temp;

                if (multicode == null)
                {
                    return;
                }

                // The relative path "parameter" selects only direct children of the multicode
                // node, in document order.
                XmlNodeList parameters = multicode.SelectNodes("parameter");
                if (parameters != null)
                {
                    foreach (XmlNode Subparam in parameters)
                    {
                        // Each parameter is expected to carry a name attribute; names not handled
                        // in the switch are passed over without effect.
                        if (Subparam.Attributes != null)
                            switch (Subparam.Attributes["name"].Value)
                            {

                                case "IsEnabledPreferredSymbol":
                                    // Enabled only when the text is exactly "-1", matching the
                                    // inverted encoding used by CreateMulticodeXmlElemnt; "1" or
                                    // any other text means disabled.
                                    returnScanner.MDFParameterCat.PreferredSymbol.IsEnabled = Subparam.InnerText == (-1).ToString();
                                    break;
                                case "PriorotizationTime":
                                    returnScanner.MDFParameterCat.PreferredSymbol.PriorotizationTime = int.Parse(Subparam.InnerText);
                                    break;
                                case "IsAllBarcodesWithInSingleFrame":
                                    // Only the exact text "1" gives true; "-1", "0" or "true" all
                                    // give false.
                                    returnScanner.MDFParameterCat.IsAllBarcodesWithInSingleFrame = Subparam.InnerText == (1).ToString();
                                    break;
                                case "DiscardBarcodeNotWithInPatternMatch":
                                    returnScanner.MDFParameterCat.DiscardBarcodeNotWithInPatternMatch = Subparam.InnerText == (1).ToString();
                                    break;
                                case "IsOverridenByMDF":
                                    returnScanner.MDFParameterCat.PreferredSymbol.IsOverridenByMDF = Subparam.InnerText == (1).ToString();
                                    break;
                                case "InterDecodeTimeOut":
                                    returnScanner.MDFParameterCat.DecodeTimeMDF = double.Parse(Subparam.InnerText);
                                    break;
                            }
                    }
                }

                // Set once the parameter loop ends, however many parameters were found, and before
                // any preferred-symbol or rule data is read.
                returnScanner.IsCofigRetrivedFromScanner = true;

                // The preferredsymbol block is optional; without it, the preferred-symbol settings
                // keep the values they already had.
                XmlNode preferred = multicode.SelectSingleNode("preferredsymbol");
                if (preferred != null)
                {
                    XmlNodeList barcodes = preferred.SelectNodes("barcodes/barcode");
                    if (barcodes != null)
                    {
                        foreach (XmlNode brc in barcodes)
                        {
                            // Resolves the stored MDFValue to a known barcode type.
                            // SingleOrDefault returns null for an unknown value, which is then
                            // dropped, and throws if two types share the value.
                            BarcodeList temp =
                                returnScanner.MDFParameterCat.GlobalData.BarcodeTypes.Values.
                                    SingleOrDefault(o => (o.MDFValue) == brc.InnerText);

                            // Matches are appended to SelectedBarcodes without clearing it first,
                            // whereas BarcodeLength and StringToMatch below are cleared before
                            // refilling.
                            if (temp != null) returnScanner.MDFParameterCat.PreferredSymbol.SelectedBarcodes.Add(temp);
                        }
                    }

                    XmlNode barcodelength = preferred.SelectSingleNode("barcodelength");
                    if (barcodelength != null)
                    {
                        if (barcodelength.Attributes != null)
                            returnScanner.MDFParameterCat.PreferredSymbol.CodeLengthSelection =
                                int.Parse(barcodelength.Attributes["code-length-selection"].Value);

                        XmlNodeList length = barcodelength.SelectNodes("length");
                        if (length != null)
                        {
                            // Existing lengths are cleared first, so the list ends up exactly as
                            // stored, e.g. <length>8</length><length>13</length> yields [8, 13].
                            returnScanner.MDFParameterCat.PreferredSymbol.BarcodeLength.Clear();
                            foreach (XmlNode item in length)
                            {
                                returnScanner.MDFParameterCat.PreferredSymbol.BarcodeLength.Add(int.Parse(item.InnerText));
                            }
                        }

                    }

                    XmlNode stringtomatch = preferred.SelectSingleNode("stringtomatch");
                    if (stringtomatch != null)
                    {
                        if (stringtomatch.Attributes != null)
                        {
                            // Both string-to-match-selection and string-at must be present and
                            // numeric; string-at becomes the match position.
                            returnScanner.MDFParameterCat.PreferredSymbol.StringToMatchSelection =
                                int.Parse(stringtomatch.Attributes["string-to-match-selection"].Value);

                            returnScanner.MDFParameterCat.PreferredSymbol.StringToMatchPosition =
                                int.Parse(stringtomatch.Attributes["string-at"].Value);
                        }

                        XmlNodeList strings = stringtomatch.SelectNodes("string");
                        if (strings != null)
                        {
                            returnScanner.MDFParameterCat.PreferredSymbol.StringToMatch.Clear();
                            foreach (XmlNode item in strings)
                            {
                                // Strings are added as stored; the writer has already trimmed them
                                // and removed CR and LF.
                                returnScanner.MDFParameterCat.PreferredSymbol.StringToMatch.Add(item.InnerText);
                            }
                        } 
                    }
                }
                // When IsPSDefault reports that the preferred-symbol settings differ from their
                // defaults, the SYMBOLOGIES raw parameter group is marked. Its
                // VariationFromDefault grows by one and ChangedByPS is set to true. Nothing
                // happens if that group is absent or null.
                if (returnScanner.MDFParameterCat.PreferredSymbol != null && returnScanner.MDFParameterCat.IsPSDefault() == false)
                {
                    if (returnScanner.RawParameterGroups.ContainsKey("SYMBOLOGIES") == true)
                    {
                        var tempGp = returnScanner.RawParameterGroups["SYMBOLOGIES"];
                        if (tempGp != null)
                        {
                            tempGp.VariationFromDefault = (tempGp.VariationFromDefault) + 1;
                            tempGp.ChangedByPS = true;
                        }
                    }
                }
                Temp = multicode.SelectSingleNode("undecodable-rules-available");
                if (Temp != null)
                {
                    // Convert.ToBoolean accepts "True" or "False" in any letter case and throws on
                    // other text. When the flag is true, MDFSetting becomes FactoryDefaults and
                    // the rule-set section below is skipped.
                    returnScanner.MDFParameterCat.UndecodableRulesPresent = Convert.ToBoolean(Temp.InnerText);
                    if (returnScanner.MDFParameterCat.UndecodableRulesPresent == true)
                        returnScanner.MDFParameterCat.MDFSetting = GlobalEnumerations.DataFormattingSettings.FactoryDefaults;
                }
                // If the undecodable element was missing, the flag keeps whatever value the
                // scanner already had, and that value alone decides whether rule sets are read.
                if (returnScanner.MDFParameterCat.UndecodableRulesPresent == false)
                {

                    // Only direct <rulesets> children are read, in document order, which the
                    // positional index i below relies on.
                    XmlNodeList RuleSets = multicode.SelectNodes("rulesets");
                    if (RuleSets != null)
                    {
                        // Rule sets are matched by position: the i-th <rulesets> element fills the
                        // existing rule set whose Index equals i. If no rule set has that index,
                        // the element is skipped, because no new rule set is created here.
                        // SingleOrDefault throws if two rule sets share the index.
                        for (int i = 0; i < RuleSets.Count; i++)
                        {
                            var tempRuleSet =
                                returnScanner.MDFParameterCat.RuleSets.Values.Where(o => o.Index == i).
                                    Select(o => o).SingleOrDefault();

                            if (tempRuleSet != null)
                            {
                                if (RuleSets[i].Attributes != null)
                                {
                                    // Index is overwritten from the attribute after the positional
                                    // lookup. For example, the element at position 0 with
                                    // index="2" changes the Index-0 rule set's Index to 2.
                                    tempRuleSet.Index = int.Parse(RuleSets[i].Attributes["index"].Value);
                                    // The enable, name and index attributes must be present.
                                    // custom-name, prefix and suffix are optional, and when one is
                                    // absent the existing value stays as it is.
                                    tempRuleSet.IsEnabled = RuleSets[i].Attributes["enable"].Value == "1";
                                    tempRuleSet.Name = RuleSets[i].Attributes["name"].Value;
                                    if (RuleSets[i].Attributes["custom-name"] != null)
                                    {
                                        tempRuleSet.CustomName = MDFCodec.ConvertHexBytesToString(RuleSets[i].Attributes["custom-name"].Value);
                                    }
                                    if (RuleSets[i].Attributes["prefix"] != null)
                                    {
                                        tempRuleSet.Prefix = MDFCodec.ConvertHexBytesToString(RuleSets[i].Attributes["prefix"].Value);
                                    }
                                    if (RuleSets[i].Attributes["suffix"] != null)
                                    {
                                        tempRuleSet.Suffix = MDFCodec.ConvertHexBytesToString(RuleSets[i].Attributes["suffix"].Value);
                                    }
                                }

                                // GlobalData is held in a local variable, which each MDFRule
                                // constructor below receives by ref.
                                var tempGlob = returnScanner.MDFParameterCat.GlobalData;
                                // SelectNodes("rule") takes the direct <rule> children in document
                                // order. A fresh MDFRule is built for each one and appended, so
                                // rules already in tempRuleSet are not removed here.
                                foreach (XmlNode rule in RuleSets[i].SelectNodes("rule"))
                                {
                                    MDFRule mRule = new MDFRule(ref tempGlob);
                                    if (rule.Attributes != null)
                                    {
                                        mRule.Index = int.Parse(rule.Attributes["index"].Value);
                                        mRule.Name = rule.Attributes["name"].Value;
                                        // pattern-match must be text Convert.ToBoolean accepts, as
                                        // produced by the exporter's ToString; output-if-match and
                                        // output-if-no-match must be integers.
                                        mRule.PatternMatch = Convert.ToBoolean(rule.Attributes["pattern-match"].Value);
                                        mRule.OutputIfMatch = int.Parse(rule.Attributes["output-if-match"].Value);
                                        mRule.OutputIfNotMatch = int.Parse(rule.Attributes["output-if-no-match"].Value);
                                    }
                                    {
                                        // Barcodes, lengths and match strings are read exactly as
                                        // for the preferred symbol, but into the new rule; an
                                        // unknown barcode value is dropped.
                                        XmlNodeList barcodes = rule.SelectNodes("barcodes/barcode");
                                        if (barcodes != null)
                                        {
                                            foreach (XmlNode brc in barcodes)
                                            {
                                                var temp =
                                                    returnScanner.MDFParameterCat.GlobalData.BarcodeTypes.Values.
                                                        SingleOrDefault(o => (o.MDFValue) == brc.InnerText);

                                                if (temp != null) mRule.SelectedBarcodes.Add(temp);
                                            }
                                        }
                                        XmlNode barcodelength = rule.SelectSingleNode("barcodelength");
                                        if (barcodelength != null)
                                        {
                                            if (barcodelength.Attributes != null)
                                                mRule.CodeLengthSelection =
                                                    int.Parse(barcodelength.Attributes["code-length-selection"].Value);

                                            XmlNodeList length = barcodelength.SelectNodes("length");
                                            if (length != null)
                                            {
                                                mRule.BarcodeLength.Clear();
                                                foreach (XmlNode item in length)
                                                {
                                                    mRule.BarcodeLength.Add(int.Parse(item.InnerText));
                                                }
                                            }

                                        }

                                        XmlNode stringtomatch = rule.SelectSingleNode("stringtomatch");
                                        if (stringtomatch != null)
                                        {
                                            if (stringtomatch.Attributes != null)
                                            {
                                                mRule.StringToMatchSelection =
                                                    int.Parse(stringtomatch.Attributes["string-to-match-selection"].Value);

                                                mRule.StringToMatchPosition =
                                                    int.Parse(stringtomatch.Attributes["string-at"].Value);
                                            }

                                            XmlNodeList strings = stringtomatch.SelectNodes("string");
                                            if (strings != null)
                                            {
                                                mRule.StringToMatch.Clear();
                                                foreach (XmlNode item in strings)
                                                {
                                                    mRule.StringToMatch.Add(item.InnerText);
                                                }
                                            }
                                        }

                                        XmlNode actions = rule.SelectSingleNode("actions");
                                        if (actions != null)
                                        {
                                            XmlNodeList Actions = actions.SelectNodes("action");
                                            if (Actions != null)
                                            {
                                                foreach (XmlNode item in Actions)
                                                {
                                                    if (item.Attributes != null)
                                                    {
                                                        string mdfTag = item.Attributes["mdf-tag"].Value;
                                                        // The action is looked up by its mdf-tag in
                                                        // GlobalData.ActionLibrary, and the value from the
                                                        // XML is then set on the returned object before it
                                                        // is added to the rule.
                                                        MDFAction act = returnScanner.MDFParameterCat.GlobalData.ActionLibrary.GetActionByMDFValue(mdfTag);
                                                        // Actions whose DataType is null are left out of the
                                                        // rule.
                                                        if (act.DataType != null)
                                                        {
                                                            if (act.DataType.ToUpper() == "STRING")
                                                            {
                                                                // A string value becomes the single entry of
                                                                // CurrentStringValueList, the inverse of the writer
                                                                // joining that list into one text.
                                                                act.CurrentStringValueList.Clear();
                                                                act.CurrentStringValueList.Add(item.InnerText);
                                                            }
                                                            else
                                                            {
                                                                int temp;
                                                                // int.TryParse sets temp to 0 on failure, so
                                                                // non-numeric text yields CurrentValue 0 instead of
                                                                // an exception.
                                                                int.TryParse(item.InnerText, out temp);
                                                                act.CurrentValue = temp;
                                                            }
                                                            mRule.MDFActions.Add(act);
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                    }
                                    // MDFSetting is set to FactoryDefaults after each rule is
                                    // added. A file that loads at least one rule therefore ends
                                    // with that setting. A file with no rules leaves MDFSetting as
                                    // it was, unless the undecodable flag was true.
                                    tempRuleSet.AddRule(ref mRule);
                                    returnScanner.MDFParameterCat.MDFSetting = GlobalEnumerations.DataFormattingSettings.FactoryDefaults;
                                }
                            }
                        }

                    }
                }
            }

            private XmlElement CreateUdiXmlElemnt(XmlDocument doc,UDIParsingParaCat obj)
            {
                XmlElement XmlElementUdi = doc.CreateElement("udi");
                XmlAttribute XmlAttributeUdi = doc.CreateAttribute("version");
                XmlAttributeUdi.InnerText = obj.GlobalData.UDIVersionInfo.Version;
                XmlElementUdi.Attributes.Append(XmlAttributeUdi);

                XmlAttributeUdi = doc.CreateAttribute("engine");
                XmlAttributeUdi.InnerText = obj.GlobalData.UDIVersionInfo.FlexiScriptVersion;
                XmlElementUdi.Attributes.Append(XmlAttributeUdi);

                XmlAttributeUdi = doc.CreateAttribute("code");
                XmlAttributeUdi.InnerText = obj.GlobalData.UDIVersionInfo.BuildBlocksVersion;
                XmlElementUdi.Attributes.Append(XmlAttributeUdi);


                XmlElement XmlElementParameter = doc.CreateElement("parameter");
                XmlAttribute XmlAttributeParameter = doc.CreateAttribute("name");
                // Unlike the multicode flags, these parameters are written with plain ToString, so
                // any boolean among them appears as "True" or "False" rather than 1 or -1.
                XmlElementParameter.InnerText = obj.SessionTimeOut.ToString();
                XmlAttributeParameter.InnerText = "SessionTimeOut";
                XmlElementParameter.Attributes.Append(XmlAttributeParameter);
                XmlElementUdi.AppendChild(XmlElementParameter);

                XmlElementParameter = doc.CreateElement("parameter");
                XmlAttributeParameter = doc.CreateAttribute("name");
                XmlElementParameter.InnerText = obj.PrioritizationTime.ToString();
                XmlAttributeParameter.InnerText = "PrioritizationTime";
                XmlElementParameter.Attributes.Append(XmlAttributeParameter);
                XmlElementUdi.AppendChild(XmlElementParameter);

                XmlElementParameter = doc.CreateElement("parameter");
                XmlAttributeParameter = doc.CreateAttribute("name");
                XmlElementParameter.InnerText = obj.IncludeNumberInAI.ToString();
                XmlAttributeParameter.InnerText = "IncludeNumberInAI";
                XmlElementParameter.Attributes.Append(XmlAttributeParameter);
                XmlElementUdi.AppendChild(XmlElementParameter);

                XmlElementParameter = doc.CreateElement("parameter");
                XmlAttributeParameter = doc.CreateAttribute("name");
                XmlElementParameter.InnerText = obj.IncludeParanthesisInAI.ToString();
                XmlAttributeParameter.InnerText = "IncludeParanthesisInAI";
                XmlElementParameter.Attributes.Append(XmlAttributeParameter);
                XmlElementUdi.AppendChild(XmlElementParameter);

                XmlElementParameter = doc.CreateElement("parameter");
                XmlAttributeParameter = doc.CreateAttribute("name");
                XmlElementParameter.InnerText = obj.ReplaceDecimalPointsValue.ToString();
                XmlAttributeParameter.InnerText = "ReplaceDecimalPointsValue";
                XmlElementParameter.Attributes.Append(XmlAttributeParameter);
                XmlElementUdi.AppendChild(XmlElementParameter);

                XmlElementParameter = doc.CreateElement("parameter");
                XmlAttributeParameter = doc.CreateAttribute("name");
                XmlElementParameter.InnerText = obj.DiscardBarcodesNotMatchingWithUdiRuleValue.ToString();
                XmlAttributeParameter.InnerText = "DiscardBarcodesNotMatchingWithUdiRuleValue";
                XmlElementParameter.Attributes.Append(XmlAttributeParameter);
                XmlElementUdi.AppendChild(XmlElementParameter);

                XmlElement XmlElementUndecodable = doc.CreateElement("undecodable-rules-available");
                // Written as "True" or "False", the same form the multicode flag uses; the parsing
                // standards follow only when it is "False".
                XmlElementUndecodable.InnerText = obj.UndecodableRulesPresent == true ? "True" : "False";
                XmlElementUdi.AppendChild(XmlElementUndecodable);

                if (obj.UndecodableRulesPresent == false)
                {
                    // ReorderRules runs on the caller's obj before the standards and their fields
                    // are enumerated, so any change it makes stays on obj after export.
                    obj.ReorderRules();
                    foreach (UDIStandard item in obj.ParsingStandards.Values)
                    {
                        XmlElement XmlElementParsingStandard = doc.CreateElement("parsing-standard");


                        XmlAttribute XmlAttributeParsingStandard = doc.CreateAttribute("attribute");
                        // AttributeID is stored in an attribute literally named "attribute";
                        // enable follows as "1" or "0".
                        XmlAttributeParsingStandard.InnerText = item.AttributeID;
                        XmlElementParsingStandard.Attributes.Append(XmlAttributeParsingStandard);

                        XmlAttributeParsingStandard = doc.CreateAttribute("enable");
                        XmlAttributeParsingStandard.InnerText = (item.IsEnabled == true ? "1" : "0");
                        XmlElementParsingStandard.Attributes.Append(XmlAttributeParsingStandard);

                        // One <field> is written per DataSet entry, always with index, category
                        // and value; the remaining attributes are added only when their source
                        // object is present.
                        foreach (UDIParsingField field in item.DataSet)
                        {
                            XmlElement XmlElementField = doc.CreateElement("field");

                            XmlAttribute XmlAttributeField = doc.CreateAttribute("index");
                            XmlAttributeField.InnerText = field.Index.ToString();
                            XmlElementField.Attributes.Append(XmlAttributeField);

                            XmlAttributeField = doc.CreateAttribute("category");
                            XmlAttributeField.InnerText = field.FieldCategory.ToString();
                            XmlElementField.Attributes.Append(XmlAttributeField);

                            XmlAttributeField = doc.CreateAttribute("value");
                            XmlAttributeField.InnerText = field.FieldValue.ToString();
                            XmlElementField.Attributes.Append(XmlAttributeField);

                            // pause-interval is written only for PAUSE fields that have a
                            // PauseSeperator; a PAUSE field without one gets no interval
                            // attribute.
                            if (field.FieldType == GlobalEnumerations.UDIFieldType.PAUSE && field.PauseSeperator != null)
                            {
                                XmlAttribute XmlAttributeFieldPauseInterval = doc.CreateAttribute("pause-interval");
                                XmlAttributeFieldPauseInterval.InnerText = field.PauseSeperator.CurrentValue.ToString();
                                XmlElementField.Attributes.Append(XmlAttributeFieldPauseInterval);
                            }
                            // type is emitted only together with modifier, when FieldModifier is
                            // set. A field without a modifier carries no type attribute even
                            // though FieldType has a value.
                            if (field.FieldModifier != null)
                            {
                                XmlAttributeField = doc.CreateAttribute("type");
                                XmlAttributeField.InnerText = (field.FieldType).ToString();
                                XmlElementField.Attributes.Append(XmlAttributeField);

                                XmlAttributeField = doc.CreateAttribute("modifier");
                                XmlAttributeField.InnerText = field.FieldModifier.FieldValue.ToString();
                                XmlElementField.Attributes.Append(XmlAttributeField);

                            }
                            // separator holds the FieldValue of the field's Seperator and is
                            // omitted when there is none.
                            if (field.Seperator != null)
                            {
                                XmlAttributeField = doc.CreateAttribute("separator");
                                XmlAttributeField.InnerText = field.Seperator.FieldValue.ToString();
                                XmlElementField.Attributes.Append(XmlAttributeField);
                            }
                            XmlElementParsingStandard.AppendChild(XmlElementField);
                        }
                        XmlElementUdi.AppendChild(XmlElementParsingStandard);
                    }
                }

                return XmlElementUdi;
            }


    }
}
