/*
 * Reads UDI data-formatting settings from an XML node into a scanner's UDI parameter category,
 * forwards memory-change events to the FlexiScript manager, rebuilds the print preview document
 * from print dialog settings, and checks which programming barcode types a scanner offers.
 * ExtractUdiFromFile first applies named parameters, then either flags undecodable rules or
 * rebuilds the parsing standards by matching each "parsing-standard" node against the global UDI
 * standard catalogue and common formats. RefreshPrintDialog pushes margins, flags, mil size, paper
 * size and orientation into the shared BarcodeReportObj, recomputes the barcodes-per-page choices
 * when paper or orientation changes, then refreshes the scanner hex buffers and generates a fixed
 * document. SavedMilSizeIndex keeps its value between calls, so SetMilSize runs only when the
 * selection changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using System.Linq;
using System.Windows.Threading;
using NGSolutionGlobals;
using NGWebServiceManager;
using NGScannerCommunication;
using NGSFDManager;
using NGReporter;
using NGVendor;
using System.Windows.Controls;
using System.Windows.Documents;
using NGStatistics;

namespace NGApplicationManager
{
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        /// <summary>
        /// This routine extracts dataparemters from read xml node
        /// </summary>
        /// <param name="node"></param>
        /// <param name="returnScanner"></param>
        public void ExtractUdiFromFile(XmlNode node, ref Scanner returnScanner)
        {
            // A null node leaves returnScanner untouched.
            if (node == null)
                return;

            // Relative XPath, so only direct "parameter" children of node are read.
            XmlNodeList responseNodes = node.SelectNodes("parameter");
            if (responseNodes != null)
            {
                foreach (XmlNode aNode in responseNodes)
                {
                    if (aNode.Attributes != null)
                    {
                        // The name attribute selects which setting receives the inner text; names
                        // not listed below fall to default and are ignored.
                        string pAtt = aNode.Attributes["name"].Value;
                        switch (pAtt)
                        {
                            case "SessionTimeOut":
                                // A non-numeric value throws FormatException, which is not caught
                                // here, so parameters applied before it stay applied.
                                returnScanner.UdiParameterCat.SessionTimeOut = double.Parse(aNode.InnerText);
                                break;
                            case "PrioritizationTime":
                                returnScanner.UdiParameterCat.PrioritizationTime = double.Parse(aNode.InnerText);
                                break;
                            case "IncludeNumberInAI":
                                // Convert.ToBoolean accepts "True" or "false" in any letter case;
                                // text such as "1" throws FormatException.
                                returnScanner.UdiParameterCat.IncludeNumberInAI = Convert.ToBoolean(aNode.InnerText);
                                break;
                            case "IncludeParanthesisInAI":
                                returnScanner.UdiParameterCat.IncludeParanthesisInAI = Convert.ToBoolean(aNode.InnerText);
                                break;
                            case "ReplaceDecimalPointsValue":
                                returnScanner.UdiParameterCat.ReplaceDecimalPointsValue = int.Parse(aNode.InnerText);
                                // Marks only the option whose Value equals the parsed number and
                                // clears the rest, so the option list mirrors the stored value;
                                // for example, 2 selects the option with Value 2, and an unmatched
                                // number leaves none selected.
                                foreach (UDIOtherSettingsOption item in returnScanner.UdiParameterCat.DecimalPointContentOptions)
                                {
                                    item.IsSelected = item.Value == returnScanner.UdiParameterCat.ReplaceDecimalPointsValue;
                                }
                                break;
                            case "DiscardBarcodesNotMatchingWithUdiRuleValue":
                                returnScanner.UdiParameterCat.DiscardBarcodesNotMatchingWithUdiRuleValue = int.Parse(aNode.InnerText);
                                foreach (UDIOtherSettingsOption item in returnScanner.UdiParameterCat.DiscardBarcodesOptions)
                                {
                                    item.IsSelected = item.Value == returnScanner.UdiParameterCat.DiscardBarcodesNotMatchingWithUdiRuleValue;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // This node is optional; when it is absent, UndecodableRulesPresent keeps whatever
            // value the scanner object already held.
            var undecodableRulesNode = node.SelectSingleNode("undecodable-rules-available");

            if (undecodableRulesNode != null)
            {
                returnScanner.UdiParameterCat.UndecodableRulesPresent = Convert.ToBoolean(undecodableRulesNode.InnerText);
                // Switching to UnDecodableUDI here also means the parsing-standard block below is
                // skipped.
                if (returnScanner.UdiParameterCat.UndecodableRulesPresent)
                    returnScanner.UdiParameterCat.UDISetting = GlobalEnumerations.DataFormattingSettings.UnDecodableUDI;
            }

            if (!returnScanner.UdiParameterCat.UndecodableRulesPresent)
            {
                // Keyed by standard slot (0, 1 or 2, derived from the attribute ID further down).
                Dictionary<int, UDIStandard> UDIStandards = new Dictionary<int, UDIStandard>();

                foreach (XmlNode codenode in node.SelectNodes("parsing-standard"))
                {
                    // A missing attribute yields an empty string.
                    string aValue = codenode.Attributes["attribute"] != null ? codenode.Attributes["attribute"].InnerText.Trim() : "";
                    // Enabled only when the attribute text is exactly "1"; "true", "0" or an
                    // absent attribute all give false.
                    bool isEnable = codenode.Attributes["enable"] != null ? codenode.Attributes["enable"].InnerText == 1.ToString() ? true : false : false;

                    // SingleOrDefault returns null for an ID not in the catalogue, so that node is
                    // skipped, and throws InvalidOperationException if two catalogue standards
                    // share the ID.
                    var standard = returnScanner.UdiParameterCat.GlobalData.UDIStandards.Where(o => o.AttributeID == aValue).SingleOrDefault();
                    if (standard != null)
                    {

                        // Fields are collected in document order; each carries its own Index from
                        // the XML.
                        List<UDIParsingField> UDIFields = new List<UDIParsingField>();
                        foreach (XmlNode childNode in codenode.SelectNodes("field"))
                        {
                            string index = childNode.Attributes["index"] != null ? childNode.Attributes["index"].InnerText.Trim() : "";
                            string category = childNode.Attributes["category"] != null ? childNode.Attributes["category"].InnerText.Trim() : "";
                            string val = childNode.Attributes["value"] != null ? childNode.Attributes["value"].InnerText.Trim() : "";

                            UDIParsingField pf = null;
                            // Data and customizable fields come from the matched standard's
                            // DataSet by value, passed through ShallowCopy before type-specific
                            // modifiers are set on the result.
                            if (category == "DATA_FIELD" || category == "CUSTOMIZABLE_FIELD")
                            {
                                var t = standard.DataSet.Where(o => o.FieldValue == val).FirstOrDefault();
                                pf = t.ShallowCopy();

                                string type = childNode.Attributes["type"] != null ? childNode.Attributes["type"].InnerText.Trim() : "";

                                if (!string.IsNullOrEmpty(type))
                                {
                                    GlobalEnumerations.UDIFieldType UDIFieldType;
                                    // If the type text does not parse, the out variable is set to
                                    // the enum's zero value.
                                    Enum.TryParse(type, out UDIFieldType);
                                    string modifier = childNode.Attributes["modifier"] != null ? childNode.Attributes["modifier"].InnerText.Trim() : "";
                                    string separator = childNode.Attributes["separator"] != null ? childNode.Attributes["separator"].InnerText.Trim() : "";
                                    switch (UDIFieldType)
                                    {
                                        // Date fields take an optional date format from the
                                        // modifier attribute and an optional date separator, each
                                        // looked up by value in the common formats and passed
                                        // through ShallowCopy.
                                        case GlobalEnumerations.UDIFieldType.DateField:
                                            if (!string.IsNullOrEmpty(modifier))
                                            {
                                                t = returnScanner.UdiParameterCat.GlobalData.CommonFormats.DateFormats.Where(o => o.FieldValue == modifier).FirstOrDefault();
                                                pf.FieldModifier = t.ShallowCopy();
                                            }
                                            if (!string.IsNullOrEmpty(separator))
                                            {
                                                t = returnScanner.UdiParameterCat.GlobalData.CommonFormats.DateSeperators.Where(o => o.FieldValue == separator).FirstOrDefault();

                                                pf.Seperator = t.ShallowCopy();
                                            }
                                            break;
                                        // GRAI fields use only the modifier attribute; separator
                                        // is read but not applied.
                                        case GlobalEnumerations.UDIFieldType.GRAI:
                                            if (!string.IsNullOrEmpty(modifier))
                                            {
                                                t = returnScanner.UdiParameterCat.GlobalData.CommonFormats.GRAIFormats.Where(o => o.FieldValue == modifier).FirstOrDefault();

                                                pf.FieldModifier = t.ShallowCopy();
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                            else if (category == "SEPERATOR_FIELD")
                            {
                                // Separator fields are looked up by value in the common
                                // field-separator list instead of the standard's DataSet.
                                pf = returnScanner.UdiParameterCat.GlobalData.CommonFormats.FieldSeperators.Where(o => o.FieldValue == val).FirstOrDefault().ShallowCopy();
                                // The null-conditional chain gives null when pause-interval is
                                // absent, so the pause value is then left as found.
                                var pauseObj = childNode.Attributes["pause-interval"]?.InnerText?.Trim();
                                // The interval is applied only when the matched separator entry
                                // has a PauseSeperator object.
                                if (pauseObj != null && pf.PauseSeperator != null)
                                {
                                    pf.PauseSeperator.CurrentValue = int.Parse(pauseObj);
                                }
                            }
                            // pf stays null for any category other than the three handled ones, so
                            // such fields are dropped.
                            if (pf != null)
                            {
                                // index must be present and numeric; the empty string used for a
                                // missing attribute makes Convert.ToInt32 throw FormatException.
                                pf.Index = Convert.ToInt32(index);
                                UDIFields.Add(pf);
                            }
                        }

                        int attInt;
                        // Maps attribute ID to slot: "881" to 0, "882" to 1, "883" to 2, anything
                        // else to 0.
                        switch (aValue)
                        {
                            case "881":
                                attInt = 0;
                                break;
                            case "882":
                                attInt = 1;
                                break;
                            case "883":
                                attInt = 2;
                                break;
                            default:
                                attInt = 0;
                                break;
                        }
                        // Dictionary.Add throws ArgumentException for a repeated key, e.g. two
                        // "881" nodes, or "881" plus an unlisted ID, both map to slot 0. The
                        // second argument is true exactly when no fields were parsed.
                        UDIStandards.Add(attInt,
                            new UDIStandard(isEnable, !UDIFields.Any(),
                            standard.Name, standard.DisplayName, aValue, UDIFields, standard.DefaultFields));
                    }
                }
                // Replaces the previous parsing standards as a whole and marks the setting as
                // FormattedUDI.
                returnScanner.UdiParameterCat.ParsingStandards = UDIStandards;
                returnScanner.UdiParameterCat.UDISetting = GlobalEnumerations.DataFormattingSettings.FormattedUDI;
            }

        }


        /// <summary>
        /// This routine is a delegate event function and passes updates to the flexiscript manager routines
        /// </summary>
        /// <param name="mdfParaCat"></param>
        protected void MemoryChangeDelegateEventRaiser(ref MDFParaCat mdfParaCat)
        {
            // Passes the parameter category by reference straight through to the FlexiScript
            // manager.
            FlexiScriptManagerInstance.RefreshMemory(ref mdfParaCat);
        }


        /// <summary>
        /// This routine is a delegate event function and passes updates to the flexiscript manager routines
        /// </summary>
        /// <param name="udiParaCat"></param>
        private void UdiParaCat_MemoryChangeDelegateEvent(ref UDIParsingParaCat udiParaCat)
        {
            // Same forwarding as the MDF handler above, for the UDI parsing category.
            FlexiScriptManagerInstance.RefreshMemory(ref udiParaCat);
        }

        /// <summary>
        /// This routine is used to refresh the print dialog
        /// </summary>
        /// <param name="ScannerObj"></param>
        /// <param name="PrintObject"></param>
        /// <param name="IsSaveImage"></param>
        /// <returns></returns>
        public bool RefreshPrintDialog(Scanner ScannerObj, ref NGPrint PrintObject, bool IsSaveImage)
        {
            try
            {
                BarcodeReportObj.EnableBarcodeImageGeneration(IsSaveImage);

                //Configure Print object parameters
                BarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                // Margins become integers in hundredths with truncation; for example, 0.755 gives
                // 75.
                BarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                BarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                BarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);

                // Landscape maps to 1 and portrait to 0, the form PageOrientation and
                // GetMaxBarcodesPerPage use.
                int DisplayOrientation = PrintObject.Landscape ? 1 : 0;

                // Each report flag is assigned only when it differs from the dialog value.
                if (BarcodeReportObj.FirstBarcodeEnableReading != PrintObject.FirstEnableParamsBarcode)
                {
                    BarcodeReportObj.FirstBarcodeEnableReading = PrintObject.FirstEnableParamsBarcode;
                }

                if (BarcodeReportObj.LastBarcodeDisableReading != PrintObject.LastDisableParamsBarcode)
                {
                    BarcodeReportObj.LastBarcodeDisableReading = PrintObject.LastDisableParamsBarcode;
                }

                if (BarcodeReportObj.OnlyChangedParams != PrintObject.BarcodeLayoutDefaultParameters)
                {
                    BarcodeReportObj.OnlyChangedParams = PrintObject.BarcodeLayoutDefaultParameters;
                }

                if (BarcodeReportObj.StartsWithSetDefaults != PrintObject.BarcodeLayoutResetToDefaults)
                {
                    BarcodeReportObj.StartsWithSetDefaults = PrintObject.BarcodeLayoutResetToDefaults;
                }

                if (BarcodeReportObj.ADFEraseAllRulesEnabled != PrintObject.EraseAllRules)
                {
                    BarcodeReportObj.ADFEraseAllRulesEnabled = PrintObject.EraseAllRules;
                }

                // -1 (no selection) is coerced to the first mil size and written back into
                // PrintObject.
                if (PrintObject.MilSizeListIndex == -1)
                {
                    PrintObject.MilSizeListIndex = 0;
                }

                // SavedMilSizeIndex is a field that outlives this call, so the comparison is
                // against the last size applied, not the report's state.
                if (SavedMilSizeIndex != PrintObject.MilSizeListIndex)
                {
                    SavedMilSizeIndex = PrintObject.MilSizeListIndex;
                    BarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);
                }

                if (BarcodeReportObj.DefaultType != PrintObject.DefaultType)
                {
                    BarcodeReportObj.DefaultType = PrintObject.DefaultType;
                }

                int OldBarcodesPerPage = BarcodeReportObj.BarcodesPerPage;

                // MaxBarcodes starts as the selected list index, not a barcode count, and is later
                // written back as that index.
                int MaxBarcodes = PrintObject.BarcodesPerPageListIndex;
                // Initial value handed by reference to GetMaxBarcodesPerPage when paper or
                // orientation changes; otherwise it is unused.
                int MaxBarcodesPerPage = 6;

                List<string> lBarcodeTypes;
                // PageOrientation is updated only after this block, so this comparison still sees
                // the previous orientation.
                if ((BarcodeReportObj.PaperSizeIndex != PrintObject.PageSizeListIndex) || (BarcodeReportObj.PageOrientation != DisplayOrientation))
                {

                    BarcodeReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
                    BarcodeReportObj.GetMaxBarcodesPerPage(BarcodeReportObj.PaperSizeIndex, DisplayOrientation, ref MaxBarcodesPerPage);

                    // Caps the selected index at half the page maximum; for example, maximum 8
                    // gives cap 4, so a selected index 5 becomes 4, and a maximum of 1 or less
                    // gives 0.
                    int Lcl_MaxBarcodesPerPage = (MaxBarcodesPerPage > 1) ? MaxBarcodesPerPage / 2 : 0;
                    if (MaxBarcodes > Lcl_MaxBarcodesPerPage)
                    {
                        MaxBarcodes = Lcl_MaxBarcodesPerPage;
                    }

                    Dictionary<string, string> barcodesPerPageList = BarcodeReportObj.GetBarcodesPerPageList();
                    List<string> newBarcodesPerPageList = new List<string>();
                    // Entries are read by string keys "0", "1", ... in order, and the loop stops
                    // at the first count above either the paper maximum or
                    // plugInMaxBarcodesPerPage, so any later entries are dropped.
                    for (int i = 0; i < barcodesPerPageList.Count; i++)
                    {
                        var barcodesPerPage = int.Parse(barcodesPerPageList[i.ToString()]);
                        if (barcodesPerPage > MaxBarcodesPerPage || barcodesPerPage > plugInMaxBarcodesPerPage)
                        {
                            break;
                        }

                        newBarcodesPerPageList.Add(barcodesPerPageList[i.ToString()]);
                    }

                    try
                    {
                        // The index is cleared before the list is replaced; a failure here is
                        // logged and the refresh continues.
                        PrintObject.BarcodesPerPageListIndex = -1;
                        PrintObject.BarcodesPerPageList = newBarcodesPerPageList;
                    }
                    catch (Exception ex)
                    {
                        ReporterUtil.LogError(ex.ToString(), ex);
                    }
                }

                if (BarcodeReportObj.PageOrientation != DisplayOrientation)
                {
                    // Orientation is stored only after the paper-size block has used the old value
                    // for its change check.
                    BarcodeReportObj.PageOrientation = DisplayOrientation;
                }

                BarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;

                lBarcodeTypes = BarcodeReportObj.GetBarcodeTypes();
                // BarcodeType is the position of the selected display name in the report's type
                // list, or -1 if it is not found there.
                BarcodeReportObj.BarcodeType = lBarcodeTypes.IndexOf(PrintObject.BarcodeTypeList[PrintObject.BarcodeTypeListIndex]);

                // DefaultType is assigned again unconditionally, after the conditional update
                // above.
                BarcodeReportObj.DefaultType = PrintObject.DefaultType;

                // The possibly capped index is written back; an index beyond the new list makes
                // the lookup below throw, which the outer handler turns into a false result.
                PrintObject.BarcodesPerPageListIndex = (byte)MaxBarcodes;
                if (BarcodeReportObj.BarcodesPerPage != int.Parse(PrintObject.BarcodesPerPageList[PrintObject.BarcodesPerPageListIndex]))
                {
                    BarcodeReportObj.BarcodesPerPage = int.Parse(PrintObject.BarcodesPerPageList[PrintObject.BarcodesPerPageListIndex]);
                }

                // Hex buffers are refreshed before SetBarcodeInfo so the barcode info is built
                // from current scanner data.
                GetManager().RefreshScannerHexBuffers(ScannerObj);

                BarcodeReportObj.SetBarcodeInfo(ScannerObj, BarcodeReportObj.BarcodeType);

                //reset old document before creating new one, RI-51138
                PrintObject.Document = null;
                // Generated last, after every setting above has been applied to the report.
                PrintObject.Document = BarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as false; PrintObject and BarcodeReportObj
                // keep whatever changes were made before the exception.
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// This routine is used to determine if any of the supported 2D programming barcode types
        /// </summary>
        /// <param name="ScannerObj"></param>
        /// <returns></returns>
        public Boolean Is2DBarcodeTypeSupported(Scanner ScannerObj)
        {
            // A null scanner gives false.
            if (ScannerObj != null)
            {
                var pBarcodes = new List<string>();
                foreach (var progBarcodeType in ScannerObj.SupportedProgrammingBarcodeTypes)
                {
                    pBarcodes.Add(progBarcodeType.BarcodeID);
                }

                // True when either the Data Matrix or PDF417 programming barcode ID is listed; all
                // other IDs are ignored.
                if (pBarcodes.Contains("PBC-DATAMATRIX") || pBarcodes.Contains("PBC-PDF417"))
                    return true;
            }
            return false;
        }
    } // End Class ApplicationManager
} // End Namespace NGApplicationManager
