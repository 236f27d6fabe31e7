/*
 * Extracts tab tags written as "|$name$|" from signature form text and sorts the names they carry
 * into signature tab titles, patient field placeholders and custom form entries. ParseToGetTab
 * drives AddTabTag, which scans the text, records each full tag string in tabTag and each inner
 * name in a list; ParseToGetTab then classifies every name. AddInPatientDetails later fills
 * patient placeholders from a patient row, and RemoveTabTags strips the recorded tags out of the
 * text. The dictionaries and set belong to the caller and are only added to or overwritten here.
 */
using pelsaZo.Data.Repositories;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace pelsaZo.Application.Helpers
{
    public static class SignatureHelpers
    {
        /// <summary>
        /// Every occurrence of each recorded tag key is removed from the text. Blank keys are
        /// skipped, and an empty dictionary returns the text unchanged.
        /// </summary>
        public static string RemoveTabTags(Dictionary<string, string> tabTags, string formText)
        {
            if (tabTags.Count > 0)
            {
                foreach (string ttKey in tabTags.Keys)
                {
                    if (!string.IsNullOrWhiteSpace(ttKey.ToSafeString()))
                    {
                        formText = formText.Replace(ttKey.ToSafeString(), string.Empty);
                    }
                }
            }
            return formText;
        }

        /// <summary>
        /// Add the text value of the string reader to a string builder and check for tab tags to add in the tab tag 
        /// hash map
        /// </summary>
        /// <param name="str">string reader for data</param>
        /// <param name="elements">array list of the tab tags</param>
        /// <param name="textValue">int for string reader data</param>
        public static char AddTabTag(Dictionary<string, string> tabTag, StringReader str, ArrayList elements, ref int textValue, StringBuilder tabTagBuilder)
        {
            char chValue = (char)textValue;
            // StringReader.Read returns -1 at the end of the text, so the > 0 test ends the scan
            // there, and also at a NUL character.
            while ((textValue = str.Read()) > 0)
            {
                chValue = (char)textValue;
                // A tag opens with "|" followed directly by "$"; the builder collects the opening
                // marker so the full tag text can be stored as a key.
                if (chValue == '|')
                {
                    tabTagBuilder.Append("|");
                    textValue = str.Read();
                    if (textValue > 0 && (char)textValue == '$')
                    {
                        tabTagBuilder.Append("$");
                        string textBuilder = string.Empty;
                        while ((textValue = str.Read()) > 0)
                        {
                            // The close test reads one more character only when the current one is
                            // "$", so "$|" ends the name.
                            if ((char)textValue == '$' && (char)str.Read() == '|')
                            {
                                // Example: "Sign |$pt.fname$| here" adds "pt.fname" to elements,
                                // and stores "|$pt.fname" plus TabEndTag in tabTag as both key and
                                // value.
                                elements.Add(textBuilder);
                                tabTagBuilder.Append(textBuilder + StringDeclarations.TabEndTag);

                                // A tag that repeats in the text is stored once in tabTag but
                                // added to elements again each time.
                                if (!string.IsNullOrWhiteSpace(tabTagBuilder.ToSafeString()) && !tabTag.Keys.Contains(tabTagBuilder.ToSafeString()))
                                {
                                    tabTag.Add(tabTagBuilder.ToSafeString(), tabTagBuilder.ToSafeString());
                                }
                                // Clearing the builder starts the next tag from an empty string;
                                // the outer loop then continues with the rest of the text.
                                tabTagBuilder.Clear();
                                break;
                            }
                            else
                            {
                                textBuilder += (char)textValue;
                            }
                        }
                    }
                }
            }

            // The last character read is returned; ParseToGetTab ignores it.
            return chValue;
        }

        public static void AddInPatientDetails(Dictionary<string, string> patientDetails, TableRow patientInfo, List<string> keys)
        {
            foreach (var key in keys)
            {
                // Keys are matched after trimming and lower-casing, so " PT.FName" fills from
                // FNAME, yet the value is written under the key exactly as given. Keys outside the
                // nine cases are left untouched.
                switch (key.ToSafeString().Trim().ToLower())
                {
                    case "pt.fname":
                        patientDetails[key] = patientInfo[ColumnStringDeclarations.FNAME].ToSafeString();
                        break;
                    case "pt.lname":
                        patientDetails[key] = patientInfo[ColumnStringDeclarations.LNAME].ToSafeString();
                        break;
                    case "pt.addr1":
                        patientDetails[key] = patientInfo[ColumnStringDeclarations.ADDR1].ToSafeString();
                        break;
                    case "pt.addr2":
                        patientDetails[key] = patientInfo[ColumnStringDeclarations.ADDR2].ToSafeString();
                        break;
                    case "pt.city":
                        patientDetails[key] = patientInfo[ColumnStringDeclarations.CITY].ToSafeString();
                        break;
                    case "pt.state":
                        patientDetails[key] = patientInfo[ColumnStringDeclarations.STATE].ToSafeString();
                        break;
                    case "pt.zip":
                        patientDetails[key] = patientInfo[ColumnStringDeclarations.ZIP].ToSafeString();
                        break;
                    case "pt.phone":
                        patientDetails[key] = patientInfo[ColumnStringDeclarations.PHONE].ToSafeString();
                        break;
                    case "pt.dob":
                        patientDetails[key] = patientInfo[ColumnStringDeclarations.DOB].ToSafeString();
                        break;
                }
            }
        }

        /// <summary>
        /// Parses text string to get Tab Values
        /// </summary>
        /// <param name="formText">string form text</param>
        /// <param name="tabs">Dictionary tabs</param>
        public static void ParseToGetTab(string formText, ref Dictionary<string, string> tabs, ref Dictionary<string, string> patientDetails, ref HashSet<string> customFormData, ref Dictionary<string, string> tabTag)
        {
            StringReader str = new StringReader(formText);
            ArrayList elements = new ArrayList();
            int textValue = 0;
            StringBuilder tabTagBuilder = new StringBuilder();
            // The reader starts at the beginning of formText, so one call collects every tag in
            // the text.
            AddTabTag(tabTag, str, elements, ref textValue, tabTagBuilder);
            foreach (string strElement in elements)
            {
                // A colon takes precedence: "3:Medic" becomes tabs["3"] = "Medic", and any parts
                // after a second colon are dropped. An existing key is not replaced.
                if (strElement.ToSafeString().Contains(':'))
                {
                    string[] elementTab = strElement.ToSafeString().Split(':');
                    if (!tabs.Keys.Contains(elementTab[0]))
                    {
                        tabs.Add(elementTab[0], elementTab[1]);
                    }
                }
                else if (strElement.Contains('.'))
                {
                    // Names with a dot are patient placeholders, stored with themselves as the
                    // value until AddInPatientDetails replaces them.
                    if (!patientDetails.Keys.Contains(strElement))
                    {
                        patientDetails.Add(strElement, strElement);
                    }
                }
                else if (strElement.Contains('-'))
                {
                    string[] elementData = strElement.Split('-');
                    // Only names with exactly one hyphen are kept, upper-cased on both sides, so
                    // "vit-bp" becomes "VIT-BP".
                    if (elementData.Length == 2 && !customFormData.Contains(elementData[0].ToUpper() + "-" + elementData[1].ToUpper()))
                    {
                        customFormData.Add(elementData[0].ToUpper() + "-" + elementData[1].ToUpper());
                    }
                }
                else
                {
                    // Any name without a colon, dot or hyphen is treated as a tab number.
                    AddTabText(tabs, strElement);
                }
            }
        }

        public static void AddTabText(Dictionary<string, string> tabs, string strElement)
        {
            // "1" to "7", alone or with a "dt" suffix, set the fixed title for that tab number, so
            // "3dt" and "3" both write tabs["3"]. The indexer overwrites a title set from a colon
            // entry, and any other text is ignored.
            switch (strElement.Trim())
            {
                case "1dt":
                case "1":
                    tabs["1"] = StringDeclarations.PatientTabText;
                    break;
                case "2dt":
                case "2":
                    tabs["2"] = StringDeclarations.GuardianTabText;
                    break;
                case "3dt":
                case "3":
                    tabs["3"] = StringDeclarations.CrewTabText;
                    break;
                case "4dt":
                case "4":
                    tabs["4"] = StringDeclarations.ReferringDoctorTabText;
                    break;
                case "5dt":
                case "5":
                    tabs["5"] = StringDeclarations.ReceivingDoctorTabText;
                    break;
                case "6dt":
                case "6":
                    tabs["6"] = StringDeclarations.ReceivingIndividualTabText;
                    break;
                case "7dt":
                case "7":
                    tabs["7"] = StringDeclarations.WitnessTabText;
                    break;
            }
        }
    }
}
