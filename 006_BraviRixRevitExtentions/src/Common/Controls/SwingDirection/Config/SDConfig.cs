/*
 * Keeps the swing-direction marking settings for one category and parameter pair: an inversion
 * flag and the left and right mark texts. Load reads them from an XML file in application data
 * whose name is built from both names, and falls back to a new instance when reading fails or
 * yields nothing. Save writes to the file named from the instance's current names.
 */
using System;
using System.Text;
using RevitUtils;

namespace BraviRix.Revit.Extentions.Common.Controls.SwingDirection.Config
{
    /// <summary>
    /// Настройки маркировки
    /// </summary>
    [Serializable]
    public class SDConfig
    {
        /// <summary>
        /// Обратное направление
        /// </summary>
        public bool InversedSwingDirection ;

        /// <summary>
        /// Category name
        /// </summary>
        public string CategoryName = "Unknown";

        /// <summary>
        /// Mark parameter name
        /// </summary>
        public string ParameterName = "Undefined";

        /// <summary>
        /// Метка влево
        /// </summary>
        public string MarkLeft = "Left";

        /// <summary>
        /// Метка напаво
        /// </summary>
        public string MarkRight = "Right";

        /// <summary>
        /// Default constructor
        /// </summary>
        public SDConfig()
        {
            // Replaces the "Left" and "Right" field initializer values with localized text.
            MarkLeft = Ac.Mui.Localization.GetString("SwingDirection_MarkLeft");
            MarkRight = Ac.Mui.Localization.GetString("SwingDirection_MarkRight");
        }

        /// <summary>
        /// Chains to the default constructor, so the localized marks are set before the names.
        /// </summary>
        public SDConfig(string categoryName, string parameterName)
            : this()
        {
            CategoryName = categoryName;
            ParameterName = parameterName;

        }

        /// <summary>
        /// Загрузка настроект
        /// </summary>
        public static SDConfig Load(string categoryName, string parameterName)
        {
            SDConfig sel = null;

            // Any exception is swallowed, so an unreadable file falls back to defaults.
            try
            {
                sel = BraviRix.Utilities.AppDomainUtils.ApplicationData.DeserializeXml
                    (typeof(SDConfig), "PelreLia.Revit.BID.SwingDirection.Config.SDConfig-" + categoryName + "-" + parameterName + ".xml")
                    as SDConfig;

                // Forces ParameterName to the requested value. CategoryName keeps whatever value
                // the file stored.
                if (sel != null)
                    sel.ParameterName = parameterName;
            }
            catch (Exception)
            {
            }

            if (sel == null)
                sel = new SDConfig(categoryName, parameterName);

            return sel;
        }

        /// <summary>
        /// Сохранение настроек
        /// </summary>
        public void Save()
        {
            // For category "Doors" and parameter "Mark", the file name ends in
            // "SDConfig-Doors-Mark.xml". Changing either name before saving writes to a different
            // file than Load read.
            BraviRix.Utilities.AppDomainUtils.ApplicationData.SerializeXml(this, "PelreLia.Revit.BID.SwingDirection.Config.SDConfig-" + CategoryName + "-" + ParameterName + ".xml");
        }
    }
}
