/*
 * Loads a tone file into the tone parameter of a SCAN-TONE parameter group, writes that parameter
 * back out to a file, applies a dependent parameter on a scanner, and resets the tone. Every
 * public method first checks the group's UIType and calls getScanToneParametersFromGroup to find
 * the tone parameter (UIType TONE) and the name parameter (DataType STRING). The tone parameter's
 * ParaValues captions supply the file size limit, the header regex, the dependent parameter and
 * the erase attribute. The tone is stored as text of space-separated " 0xNN" bytes ending in two
 * checksum bytes; SetScanTone produces this text and SaveScanToneToFile turns it back into raw
 * bytes. The single shared instance must be given an RSMControl through Init before ResetScanTone
 * can send the erase command to a scanner.
 */
using System;
using System.Linq;
using System.Text;
using NGSolutionGlobals;
using System.IO;
using System.Text.RegularExpressions;

namespace NGApplicationManager
{
    public class ScanToneManager
    {
        /// <summary>
        /// Stores the control that ResetScanTone uses; until this is called, ResetScanTone only
        /// resets the parameter values and sends nothing.
        /// </summary>
        public void Init(NGScannerCommunication.RSMControl rsmcontrol)
        {
            this.rsmcontrol = rsmcontrol;
        }
        /// <summary>
        /// Lock object and volatile field for the double-checked creation in Instance; volatile
        /// stops another thread from seeing the field set before the constructor has finished.
        /// </summary>
        private static object syncRoot = new Object();
        private static volatile ScanToneManager instance;
        private NGScannerCommunication.RSMControl rsmcontrol = null;

        private ScanToneManager() 
        {
        }

        public static ScanToneManager Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists; the inner check inside
                // the lock stops two threads that both saw null from creating two instances.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ScanToneManager();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Reads the file byte by byte, checks its size and header, and stores the bytes plus a
        /// checksum as the tone's current value and the file name as the tone name. Any exception,
        /// including a missing ParaValues entry or a read failure, becomes FILE_READ_ERROR.
        /// </summary>
        public GlobalEnumerations.ScanToneStates SetScanTone(ref ParameterGroup scanToneGroup, Scanner scanner, string Filename) 
        {
            try
            {
                if (scanToneGroup.UIType != "SCAN-TONE" || !File.Exists(Filename))
                {
                    return GlobalEnumerations.ScanToneStates.UNKNOWN_ERROR;
                }

                Parameter scanTone = null;
                Parameter scanToneName = null;

                if (!getScanToneParametersFromGroup(scanToneGroup, out scanTone, out scanToneName))
                {
                    return GlobalEnumerations.ScanToneStates.UNKNOWN_ERROR;
                }

                if (scanTone == null || scanToneName == null)
                {
                    return GlobalEnumerations.ScanToneStates.UNKNOWN_ERROR;
                }

                long maxFileSize = 0;
                // The FILE_SIZE caption is the tone's capacity in bytes including the checksum; a
                // non-numeric caption ends the call here.
                if (!long.TryParse(scanTone.ParaValues[GlobalEnumerations.ScanToneParameterOptions.FILE_SIZE].Caption, out maxFileSize))
                {
                    return GlobalEnumerations.ScanToneStates.UNKNOWN_ERROR;
                }

                FileInfo fi = new FileInfo(Filename);
                // Example: FILE_SIZE 1000 accepts files of up to 998 bytes, leaving room for the
                // two checksum bytes.
                if (fi.Length > maxFileSize - 2) /*2 is the length of CRC bytes*/
                {
                    return GlobalEnumerations.ScanToneStates.LARGE_FILE;
                }

                string regularExpr = scanTone.ParaValues[GlobalEnumerations.ScanToneParameterOptions.FILE_HEADER_REGEX].Caption;
                string header = "";
                int byteBuffer = 0;
                // burstSize is the index of the last byte that goes into the header string: twice
                // the regex length, or the last byte of a file that is not longer than that.
                // Example: a 10-character regex on a 500-byte file gives 20, so bytes 0 through 20
                // (42 hex digits) are matched; on a 15-byte file it gives 14, so the whole file is
                // matched.
                long burstSize = regularExpr.Length * 2 < fi.Length ? regularExpr.Length * 2 : fi.Length - 1;

                int crcRunning = 0;

                // Each byte becomes " 0xNN", which is five characters, so the builder is sized at
                // five per byte.
                StringBuilder coreFilteredData = new StringBuilder((int)fi.Length * 5);
                using (FileStream fs = new FileStream(Filename, FileMode.Open, FileAccess.Read))
                {
                    // An empty file skips this loop, so no header check runs and the stored value
                    // holds only the checksum " 0x00 0x00".
                    for (int i = 0; i < fs.Length; i++)
                    {
                        byteBuffer = fs.ReadByte();
                        crcRunning += byteBuffer;
                        crcRunning &= 0xFFFF; //this is a 2-byte CRC so mask off more significant bytes

                        coreFilteredData.Append(" 0x" + byteBuffer.ToString("x2"));

                        if (i <= burstSize)
                        {
                            // header holds lowercase hex digits with no separators, so
                            // FILE_HEADER_REGEX has to match that form.
                            header += byteBuffer.ToString("x2");

                            if (i == burstSize) //check for regular expression after reading respective number of bytes from the beginning
                            {
                                // Returning here leaves both parameters unchanged; the using block
                                // still closes the stream.
                                if (!Regex.IsMatch(header, regularExpr))
                                {
                                    return GlobalEnumerations.ScanToneStates.WRONG_FORMAT;
                                }
                            }
                        }
                    }
                }

                // Together with the next line this gives the two's complement of the sum, so the
                // bytes plus the checksum add up to a multiple of 0x10000. Example: bytes 0x01 and
                // 0x02 sum to 3; 0xffff - 3 = 0xfffc, and adding 1 gives 0xfffd.
                crcRunning = (0xffff - crcRunning) & 0xffff;  //calculating 2 complement
                crcRunning = (crcRunning + 1) & 0xffff;
                // The checksum is appended high byte first, for example " 0xff 0xfd".
                coreFilteredData.Append(" 0x" + crcRunning.ToString("x4").Substring(0, 2) + " 0x" + crcRunning.ToString("x4").Substring(2, 2));

                scanTone.SetCurrentValue(coreFilteredData.ToString());
                string fn = Path.GetFileNameWithoutExtension(Filename);
                if (fn.Length > 31) //ECP requirement
                {
                    fn = fn.Substring(0,31);
                }
                scanToneName.SetCurrentValue(fn);

                return GlobalEnumerations.ScanToneStates.SET_OKAY;
            }
            catch (Exception)
            {
                return GlobalEnumerations.ScanToneStates.FILE_READ_ERROR;
            }
        }

        /// <summary>
        /// Copies the DEPENDENT_PARAMETER_VALUE caption into the scanner raw parameter named by the
        /// DEPENDENT_PARAMETER caption. If the scanner has no such parameter nothing changes and
        /// SET_OKAY is still returned; exceptions are not caught here.
        /// </summary>
        public GlobalEnumerations.ScanToneStates SetDependentParametersForScanTone(ParameterGroup scanToneGroup, Scanner scanner)
        {
            if (scanToneGroup.UIType != "SCAN-TONE")
            {
                return GlobalEnumerations.ScanToneStates.UNKNOWN_ERROR;
            }

            Parameter scanTone = null;
            Parameter scanToneName = null;

            if (!getScanToneParametersFromGroup(scanToneGroup, out scanTone, out scanToneName))
            {
                return GlobalEnumerations.ScanToneStates.UNKNOWN_ERROR;
            }

            if (scanTone == null || scanToneName == null)
            {
                return GlobalEnumerations.ScanToneStates.UNKNOWN_ERROR;
            }


            if (scanner.RawParameterDictionary.ContainsKey(scanTone.ParaValues[GlobalEnumerations.ScanToneParameterOptions.DEPENDENT_PARAMETER].Caption))
            {
                scanner.RawParameterDictionary[scanTone.ParaValues[GlobalEnumerations.ScanToneParameterOptions.DEPENDENT_PARAMETER].Caption].SetCurrentValue(scanTone.ParaValues[GlobalEnumerations.ScanToneParameterOptions.DEPENDENT_PARAMETER_VALUE].Caption);
            }

            return GlobalEnumerations.ScanToneStates.SET_OKAY;
        }

        /// <summary>
        /// Walks the group's parameter items: a parameter with UIType TONE becomes scanTone, and
        /// any other with DataType STRING becomes scanToneName, with a later match replacing an
        /// earlier one. Returns false if either is missing or if scanTone's ParaValues lacks any
        /// key listed in ScanToneParameterOptions.ALL_VALUES.
        /// </summary>
        private bool getScanToneParametersFromGroup(ParameterGroup scanToneGroup, out Parameter scanTone, out Parameter scanToneName) 
        {
            scanTone = null;
            scanToneName = null;

            foreach (ParameterItem pi in scanToneGroup.Items)
            {
                if (pi.ItemType == GlobalEnumerations.NGItemTypes.PARAMETER)
                {
                    Parameter p = pi.Item as Parameter;
                    if (p != null)
                    {
                        if (p.UIType == "TONE")
                        {
                            scanTone = p;
                        }
                        else if (p.DataType == "STRING")
                        {
                            scanToneName = p;
                        }
                    }
                }
            }

            if (scanToneName == null || scanTone == null)
            {
                return false;
            }

            foreach (String option in GlobalEnumerations.ScanToneParameterOptions.ALL_VALUES)
            {
                if (!scanTone.ParaValues.ContainsKey(option))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the tone's bytes, without the checksum, to Filename. Returns UNEXPECTED_ERROR
        /// while the tone still equals its default, FILE_EXITS_WARNING when the file exists and
        /// overwrite is false, and ACCESS_RIGHTS_ERROR when the existing file cannot be deleted.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveScanToneToFile(ParameterGroup scanToneGroup, string Filename, bool overwrite)
        {
            if (scanToneGroup.UIType != "SCAN-TONE")
            {
                return GlobalEnumerations.IOReturnCodes.UNEXPECTED_ERROR;
            }

            Parameter scanTone = null;
            Parameter scanToneName = null;

            if (!getScanToneParametersFromGroup(scanToneGroup, out scanTone, out scanToneName))
            {
                return GlobalEnumerations.IOReturnCodes.UNEXPECTED_ERROR;
            }

            if (scanTone == null || scanToneName == null)
            {
                return GlobalEnumerations.IOReturnCodes.UNEXPECTED_ERROR;
            }

            if (scanTone.DefaultValue.Value == scanTone.CurrentValue.Value) //uploaded data is not saved. ECP requirement
            {
                return GlobalEnumerations.IOReturnCodes.UNEXPECTED_ERROR;
            }
                
            if (File.Exists(Filename))
            {
                if (overwrite)
                {
                    try
                    {
                        File.Delete(Filename);
                    }
                    catch (Exception)
                    {
                        return GlobalEnumerations.IOReturnCodes.ACCESS_RIGHTS_ERROR;
                    }
                }
                else
                {
                    return GlobalEnumerations.IOReturnCodes.FILE_EXITS_WARNING;
                }
            }

            try
            {
                // Values shorter than 10 characters after trimming are rejected before the file is
                // created.
                if (scanTone.CurrentValue.Value.Trim().Length < 10)
                {
                    return GlobalEnumerations.IOReturnCodes.UNEXPECTED_ERROR;
                }

                using (FileStream fs = new FileStream(Filename, FileMode.Create, FileAccess.Write))
                {
                    byte b = 0;
                    // Removing the " 0x" separators leaves contiguous hex, and its last four
                    // digits are the checksum. Example: " 0x01 0x02 0xff 0xfd" becomes "0102fffd",
                    // then "0102", and bytes 0x01 and 0x02 are written.
                    string currentValue = scanTone.CurrentValue.Value.Replace(" 0x", "").Trim();
                    currentValue = currentValue.Substring(0, currentValue.Length - 4); // removing data related to CRC
                    for (int i = 0; i < currentValue.Length; i = i + 2)
                    {
                        // Pairs that are not valid hex are skipped instead of failing the save.
                        if (byte.TryParse(currentValue.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null, out b))
                        {
                            fs.WriteByte(b);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while writing, such as Substring reaching past the end of an
                // odd-length string, removes the partial file; the same code is returned whether
                // or not the delete succeeds.
                try
                {
                    File.Delete(Filename);
                }
                catch (Exception)
                {
                    return GlobalEnumerations.IOReturnCodes.FILE_DELETED_WITH_WARNING;
                }

                return GlobalEnumerations.IOReturnCodes.FILE_DELETED_WITH_WARNING;
            }

            return GlobalEnumerations.IOReturnCodes.SUCCESS;
        }

        /// <summary>
        /// Puts both parameters back to their default values. When a scanner is given and Init has
        /// supplied a control, it also tells the scanner at once to erase its tone, using the
        /// ERASE_PARAMETER caption as the attribute id. Returns SET_OKAY once the parameters are
        /// found, without looking at the outcome of the scanner call.
        /// </summary>
        public GlobalEnumerations.ScanToneStates ResetScanTone(ref ParameterGroup scanToneGroup, RSMScanner scanner)
        {
            if (scanToneGroup.UIType != "SCAN-TONE")
            {
                return GlobalEnumerations.ScanToneStates.UNKNOWN_ERROR;
            }

            Parameter scanTone = null;
            Parameter scanToneName = null;

            if (!getScanToneParametersFromGroup(scanToneGroup, out scanTone, out scanToneName))
            {
                return GlobalEnumerations.ScanToneStates.UNKNOWN_ERROR;
            }

            if (scanTone == null || scanToneName == null)
            {
                return GlobalEnumerations.ScanToneStates.UNKNOWN_ERROR;
            }

            scanTone.SetCurrentValue(scanTone.DefaultValue.Value);
            scanToneName.SetCurrentValue(scanToneName.DefaultValue.Value);

            if (scanner != null && rsmcontrol != null) //ECP requirement - sent the function call to scanner right away
            {
                string sendString = "<attrib_list>" +
                                        "<attribute>" +
                                            "<id>" + scanTone.ParaValues[GlobalEnumerations.ScanToneParameterOptions.ERASE_PARAMETER].Caption + "</id>" +
                                            "<datatype>X</datatype>" +
                                            "<value>1</value>" +
                                        "</attribute>" +
                                    "</attrib_list>";
                rsmcontrol.SetAttributes(scanner, sendString, false);
            }

            return GlobalEnumerations.ScanToneStates.SET_OKAY;
        }
    }
}
