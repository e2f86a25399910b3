/*
 * Stores and reads named string settings as data slots on the current AppDomain, so all code
 * loaded into that domain sees the same values. SetValue and GetValue wrap AppDomain.SetData and
 * GetData and swallow errors. GetValue returns the caller's default when a slot is unset or null.
 * The remaining members are getters and setters over fixed key strings. InitAppDomain stores the
 * language, help address and product folder names that ApplicationData reads when it builds paths,
 * so it has to run before those paths are built.
 */
using Ac.ProgressBar;
using Ac.Gui.Controls;
using Ac.Products;
using System;
using System.Windows.Controls;


namespace BraviRix.Utilities.AppDomainUtils
{
    public class ConfigAppDomain
    {
        /// <summary>
        /// These key names are public static fields that are not readonly, so code that reassigns
        /// them changes which slot later calls read and write.
        /// </summary>
        public static string DesiredLanguageDomainKey = "SmartDockDesiredLanguage";
        public static string SmartDockVendorPanelNameDomainKey = "SmartDockVendorPanelName";
        public static string SmartDockVendorDomainKey = "SmartDockVendorDomainValue";
        public static string GetComponentLibaryPathToMetricOrImperial()
        {
            // Reads the LibraryPathFull slot, which is a different key from the LibraryPath slot
            // written by SetComponentLibaryPath. The default is empty.
            return GetValue(@"PelreLiaRevitBidExtentionsC18.LibraryPathFull", "").ToString();
        }

        public static void SetComponentLibaryPath(string path)
        {
            try
            {
                ConfigAppDomain.SetValue(@"PelreLiaRevitBidExtentionsC18.LibraryPath", path);
            }
            catch { }
        }

        public static string GetComponentLibaryPath()
        {
            //PelreLiaRevitBidExtentionsC18.LibraryPath
            return GetValue(@"PelreLiaRevitBidExtentionsC18.LibraryPath", "").ToString();
        }

        public static void SetComponentLibaryPathDomain(string path)
        {
            try
            {
                ConfigAppDomain.SetValue(@"BraviRix.Domain.LibraryPath", path);
            }
            catch { }
        }


        public static string GetComponentLibaryPathDomain()
        {
            try
            {
                return GetValue(@"BraviRix.Domain.LibraryPath", "").ToString();
            }
            catch
            {
            }

            return "";
        }

        public static string GetComponentDataFolderPathDomain()
        {
            try
            {
                return GetValue(@"Ac.Domain.DataFolderPath", "").ToString();
            }
            catch
            {
            }

            return "";
        }

        public static void SetValue(string code, string value)
        {
            try
            {
                // Values are stored per AppDomain, so setting a key again replaces the previous
                // value.
                System.AppDomain.CurrentDomain.SetData(code, value);
            }
            catch { }
        }


        public static string GetValue(string code, string defaulValue)
        {
            try
            {
                // Whatever object is stored comes back as its ToString() form. Null, or an
                // exception from GetData, gives defaulValue.
                var value = System.AppDomain.CurrentDomain.GetData(code);
                if (value != null)
                {
                    return value.ToString();
                }
                else
                {
                    return defaulValue;
                }

            }
            catch { }

            return defaulValue;
        }


        public static void InitAppDomain(string LocalizationLanguage, string ApplicationData_ProductC18, string ApplicationData_SubProductC18, string HelpURL)
        {
            try
            {
                // The steps run in order inside one try block. If any of them throws, for example
                // Progress.HideCancelButton, the remaining values are not set and the error is
                // discarded.
                SetValue(@"PelreLiaRevitBidExtentionsC18.LocalizationLanguage", LocalizationLanguage);

                SetValue(@"PelreLiaRevitBidExtentionsC18.HelpURL", HelpURL);
                SetValue(@"ApplicationData_ProductC18", ApplicationData_ProductC18);
                SetValue(@"ApplicationData_SubProductC18", ApplicationData_SubProductC18);
                Progress.HideCancelButton();
                // Clears the active function, so GetActiveFunction returns an empty string after
                // initialization.
                SetValue(@"PelreLiaRevitBidExtentionsC18.ActiveFunction", "");
            }
            catch (Exception ex)
            {
            }
        }

        public static void InitAppDomain(string LocalizationLanguage, string ApplicationData_ProductC18, string ApplicationData_SubProductC18, string HelpURL, string ComponentDisplayName)
        {
            // The display name is stored even when the base initialization swallowed an error.
            InitAppDomain(LocalizationLanguage, ApplicationData_ProductC18, ApplicationData_SubProductC18, HelpURL);
            SetComponentDisplayName(ComponentDisplayName);
        }

        public static void SetComponentDisplayName(string ComponentDisplayName)
        {
            SetValue(@"PelreLiaRevitBidExtentionsC18.ComponentDisplayName", ComponentDisplayName);
        }

        public static void SetComponentName(string componentName)
        {
            SetValue(@"PelreLiaRevitBidExtentionsC18.ComponentName", componentName);
        }
        public static string GetComponentDisplayName()
        {
            return GetValue(@"PelreLiaRevitBidExtentionsC18.ComponentDisplayName", "").ToString();
        }

        public static void SetActiveFunction(string value)
        {
            SetValue(@"PelreLiaRevitBidExtentionsC18.ActiveFunction", value);
        }
        public static string GetActiveFunction()
        {
            return GetValue(@"PelreLiaRevitBidExtentionsC18.ActiveFunction", "").ToString();
        }
        public static string GetComponentName()
        {
            // Returns "tools4revit" when no component name has been set.
            return GetValue(@"PelreLiaRevitBidExtentionsC18.ComponentName", "tools4revit").ToString();
        }

        public static void SetDisplayVersion(string displayVersion)
        {
            SetValue(@"PelreLiaRevitBidExtentionsC18.DisplayVersion", displayVersion);
        }
        public static string GetDisplayVersion()
        {
            return GetValue(@"PelreLiaRevitBidExtentionsC18.DisplayVersion", "").ToString();
        }

        public static void SetComponentProgramDataForlder(string programDataForlder)
        {
            SetValue(@"PelreLiaRevitBidExtentionsC18.ProgramDataForlder", programDataForlder);
        }
        public static string GetComponentProgramDataForlder()
        {
            return GetValue(@"PelreLiaRevitBidExtentionsC18.ProgramDataForlder", "").ToString();
        }

        public static void ShowHelp()
        {
            try
            {
                // A link is opened only when the stored help address is not empty, and errors from
                // opening it are ignored.
                string helpUrl = GetHelpUrl();
                if (!string.IsNullOrEmpty(helpUrl))
                {
                    HttpLinkLauncher.OpenLink(helpUrl);
                }
            }
            catch (Exception ex)
            {}
        }

        public static string GetHelpUrl(string defaultValue = "")
        {
            return GetValue(@"PelreLiaRevitBidExtentionsC18.HelpURL", defaultValue);
        }

        public static void SetComponentLibraryUnitType(string unitType)
        {
            try
            {
                ConfigAppDomain.SetValue(@"Ac.RevitTRME.Extentions.LibraryUnitType", unitType);
            }
            catch { }
        }

        public static string GetComponentLibraryUnitType()
        {
            try
            {
                return GetValue(@"Ac.RevitTRME.Extentions.LibraryUnitType", "");
            }
            catch { }

            return "";
        }

        public static string GetHelpAdress(Component component)
        {
            try
            {
                // The component's "AppGuid" parameter value is followed by "HelpUrl" to form the
                // slot key, so a value "X" reads slot "XHelpUrl". A missing or blank parameter, a
                // blank slot, or any exception, including a null component, gives an empty string.
                var appGuidParameter = component.Parameters.Find(x => x.Key == "AppGuid");
                if (appGuidParameter != null && !string.IsNullOrWhiteSpace(appGuidParameter.Value))
                {
                    string helpUrl = GetValue(appGuidParameter.Value + "HelpUrl", "");
                    if (!string.IsNullOrWhiteSpace(helpUrl))
                    {
                        return helpUrl;
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        public static void SetDesiredLanguage(string twoLetterIsoLanguage)
        {
            // Null, empty or whitespace input is stored as "en".
            if (string.IsNullOrWhiteSpace(twoLetterIsoLanguage))
            {
                twoLetterIsoLanguage = "en";
            }
            SetValue(DesiredLanguageDomainKey, twoLetterIsoLanguage);
        }

        public static string GetDesiredLanguage(string defaultValue)
        {
            return GetValue(DesiredLanguageDomainKey, defaultValue);
        }

        public static string GetDockVendorDomainValue(string defaultValue)
        {
            return GetValue(SmartDockVendorDomainKey, defaultValue);
        }

        public static string GetPanelNameBySmartDock()
        {
            // Returns "TOOLS 4 BIM" when no panel name has been set.
            return GetValue(SmartDockVendorPanelNameDomainKey, "TOOLS 4 BIM");
        }
    }
}
