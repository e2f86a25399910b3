/*
 * Builds a psi-value library from a delimited text file in a library folder, trims it to the
 * energy categories of one element, and attaches preview images. Load turns each file row into
 * groups keyed by group number, subgroups keyed by subgroup number, and psi values keyed by row
 * (U1, d1) and, in two-axis subgroups, by column (U2). It also resolves each subgroup's
 * energy-group codes against the supplied categories. FilterByEnergyCats then prunes that
 * structure in place, and LoadImages fills subgroup list keys, texts and bitmaps, so Load must run
 * before either of them.
 */
using Ac.Mui;
using BraviRix.Revit.Extentions.Common;
using BraviRix.Revit.Extentions.Utilities;
using BraviRix.Revit.UnitUtilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace BraviRix.Revit.Extentions.Energy.PsiValues
{
    public class LoadPsiValuesList
    {
        /// <summary>
        /// Returns null after a warning when the file yields no rows, so callers must check the
        /// result before filtering or loading images.
        /// </summary>
        public static PsiValues Load(List<TextWithFilter> energyCats, string LibraryLocation)
        {
            string libraryFileName = "EnergyPsiValues.txt";

            // Only these columns are demanded of the file; SubGroupType and U2 are read anyway and
            // come back as null when absent.
            List<string> requiredColumns = new List<string>();
            requiredColumns.Add("GroupNr");
            requiredColumns.Add("GroupTitle");
            requiredColumns.Add("SubGroupNr");
            requiredColumns.Add("Parameter");
            requiredColumns.Add("EnergyGroups");
            requiredColumns.Add("d1");
            requiredColumns.Add("U1");
            requiredColumns.Add(EnergyParametersConstantsBE.Psi_ParameterName);

            string filePath = Path.Combine(LibraryLocation, libraryFileName);
            List<Dictionary<string, object>> data = MyCSV.ReadFile(filePath, requiredColumns);
            if (data == null || data.Count == 0)
            {
                MessageBoxUtilities.ShowText(Localization.GetString("message010", filePath), MessageBoxIcon.Warning);
                return null;
            }

            PsiValues psiValues = new PsiValues();

            foreach (Dictionary<string, object> line in data)
            {
                string groupNr = GetValue(line, "GroupNr");
                string groupTitle = GetValue(line, "GroupTitle");
                string Parameter = GetValue(line, "Parameter");
                string subGroupNr = GetValue(line, "SubGroupNr");
                string subGroupType = GetValue(line, "SubGroupType");
                string subGroupTypeTitle = GetValue(line, "SubGroupType");
                string energyGroups = GetValue(line, "EnergyGroups");
                string stringD1 = GetValue(line, "d1");
                string stringU1 = GetValue(line, "U1");
                string stringU2 = GetValue(line, "U2");
                string psiValue = GetValue(line, EnergyParametersConstantsBE.Psi_ParameterName);

                // A missing d1 comes back null from GetValue, which Convert.ToDecimal turns into 0
                // rather than throwing.
                decimal d1 = Convert.ToDecimal(stringD1);
                PsiValueRow row = new PsiValueRow(stringU1, d1);
                PsiValueColumn column = new PsiValueColumn(stringU2);

                PsiValueGroup group = null;
                // A group's number, title and Parameter come from the first row that uses that
                // number; later rows can only add Parameter entries not already present.
                if (psiValues.Groups.ContainsKey(groupNr))
                {
                    group = psiValues.Groups[groupNr];
                    if (!psiValues.Groups[groupNr].Parameters.ContainsKey(Parameter))
                    {
                        psiValues.Groups[groupNr].Parameters.Add(Parameter, energyGroups);
                    }
                }
                else
                {
                    group = new PsiValueGroup();
                    group.Nr = groupNr;
                    group.Title = groupTitle;
                    group.Parameters = new Dictionary<string, string>();
                    group.Parameters.Add(Parameter, energyGroups);
                    group.Parameter = Parameter;
                    psiValues.Groups[groupNr] = group;
                }

                PsiValueSubGroup sg = null;
                // The subgroup's kind is fixed by its first row, and later rows with the same
                // number reuse it whatever their U2 holds.
                if (group.SubGroups.ContainsKey(subGroupNr))
                {
                    sg = group.SubGroups[subGroupNr];
                }
                else
                {
                    // A null column title gives a one-axis subgroup mapping rows straight to
                    // values; otherwise it is a table of rows by columns.
                    if (column.Title == null)
                    {
                        sg = new PsiValueSubGroupU1();
                    }
                    else
                    {
                        sg = new PsiValueSubGroupU1U2();
                    }
                    sg.Nr = subGroupNr;
                    sg.WallTypeId = Convert.ToInt32(subGroupType);
                    sg.EnergyGroups = energyGroups;

                    // For example, "3; 5,7" splits into "3", " 5" and "7", which are trimmed and
                    // each matched to the first category whose DisplayIndex is equal.
                    string[] sss = energyGroups.Split(new string[] { ";", "," }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string s in sss)
                    {
                        string ss = s.Trim();
                        foreach (TextWithFilter cat in energyCats)
                        {
                            if (ss == cat.DisplayIndex)
                            {
                                sg.EnergyCats.Add(cat);
                                break;
                            }
                        }
                    }

                    psiValues.Groups[groupNr].SubGroups[subGroupNr] = sg;
                }

                // A row repeating an existing row key, or row and column pair, overwrites the
                // earlier psi value.
                if (sg is PsiValueSubGroupU1)
                {
                    ((sg as PsiValueSubGroupU1).Values)[row] = Convert.ToDecimal(psiValue);
                } 
                else if (sg is PsiValueSubGroupU1U2)
                {
                    PsiValueSubGroupU1U2 sg1 = sg as PsiValueSubGroupU1U2;
                    // The inner column map is created the first time a row key appears in the
                    // subgroup.
                    if (!sg1.Values.ContainsKey(row))
                    {
                        sg1.Values[row] = new Dictionary<PsiValueColumn, decimal>();
                    }
                    sg1.Values[row][column] = Convert.ToDecimal(psiValue);
                }
            }


            return psiValues;
        }

        /// <summary>
        /// Any lookup or conversion failure, such as a missing column, is turned into null instead
        /// of an exception.
        /// </summary>
        private static string GetValue(Dictionary<string, object> line, string fieldName)
        {
            try
            {
                string result = line[fieldName].ToString();
                return result;
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Removes every subgroup that shares no category with the element, and every group none of
        /// whose subgroups match. It also records the matching categories in each kept subgroup.
        /// </summary>
        public static void FilterByEnergyCats(ref PsiValues psiValues, List<TextWithFilter> elementEnergyCats)
        {


            // Removals are collected first because removing dictionary entries while enumerating
            // them would throw.
            List<string> groupsToRemove = new List<string>();
            List<KeyValuePair<string, string>> subGroupsToRemove = new List<KeyValuePair<string, string>>();
            foreach (PsiValueGroup group in psiValues.Groups.Values)
            {
                bool is_ok1 = false;
                foreach (PsiValueSubGroup sg in group.SubGroups.Values)
                {
                    bool is_ok = false;
                    foreach (TextWithFilter elementEnergyCat in elementEnergyCats)
                    {
                        // Matching relies on Contains over the subgroup's resolved categories, so
                        // only categories that were resolved during Load can match.
                        if (sg.EnergyCats.Contains(elementEnergyCat))
                        {
                            sg.FilteredByEnergyCats.Add(elementEnergyCat);
                            is_ok1 = true;
                            is_ok = true;
                        }
                    }
                    if (!is_ok)
                    {
                        subGroupsToRemove.Add(new KeyValuePair<string, string>(group.Nr, sg.Nr));
                    }
                }
                if (!is_ok1)
                {
                    groupsToRemove.Add(group.Nr);
                }
            }

            // Groups go first; the subgroup pass below checks that the group is still present, so
            // entries under removed groups are skipped.
            foreach (string ss in groupsToRemove)
            {
                if (psiValues.Groups.ContainsKey(ss))
                {
                    psiValues.Groups.Remove(ss);
                }
            }

            foreach (KeyValuePair<string, string> kvp in subGroupsToRemove)
            {
                if (psiValues.Groups.ContainsKey(kvp.Key) && psiValues.Groups[kvp.Key].SubGroups.ContainsKey(kvp.Value))
                {
                    psiValues.Groups[kvp.Key].SubGroups.Remove(kvp.Value);
                }
            }
        }

        /// <summary>
        /// Reads bitmaps from a file-based resource set named EnergyPsiValuesImages in the library
        /// folder, one per remaining subgroup.
        /// </summary>
        public static void LoadImages(ref PsiValues psiValues, string LibraryLocation)
        {
            ResourceManager rm = ResourceManager.CreateFileBasedResourceManager("EnergyPsiValuesImages", LibraryLocation, null);
            foreach (PsiValueGroup group in psiValues.Groups.Values)
            {
                foreach (PsiValueSubGroup sg in group.SubGroups.Values)
                {
                    // A failure on one subgroup is swallowed so that the remaining images still
                    // load; its key and text are set before the image is looked up.
                    try
                    {
                        // For group "2" and subgroup "3" the resource key is "energy_psi_2_3" and
                        // the list key and text are "2.3".
                        string key = "energy_psi_" + group.Nr + "_" + sg.Nr;
                        sg.ListItemKey = group.Nr + "." + sg.Nr;
                        sg.ListItemText = group.Nr + "." + sg.Nr;
                        // A missing resource or an object that is not a Bitmap leaves the large
                        // image null.
                        Bitmap item = rm.GetObject(key) as Bitmap;

                        sg.ListItemLargeImage = item;
                    }
                    catch (Exception) { }
                }
            }
            // The resource set's cached resources are released once every subgroup has been
            // visited.
            rm.ReleaseAllResources();
        }
    }
}
