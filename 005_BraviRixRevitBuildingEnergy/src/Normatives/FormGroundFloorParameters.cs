/*
 * Shows a dialog that edits a list of energy parameters on one or more Revit elements and writes
 * the edited values back to them. The constructors store the parameter list and the target
 * elements, which default to the project information element. The Load handler builds one table
 * row per parameter, plus a bold checkbox header row before the horizontal and the vertical lambda
 * parameter. SetValues then fills the boxes from the elements, and SetControls enables or zeroes
 * each group to match its checkbox. A pick button closes the form with Retry, and the caller is
 * expected to call SetPickedElement; OK writes every row to every element and regenerates the
 * document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using BraviRix.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BraviRix.Revit.BuildingEnergy.Normatives
{
    /// <summary>
    /// Controls are built at run time in the Load handler; the fields below hold the state that the
    /// Load handler, SetValues, SetControls and buttonOk_Click share.
    /// </summary>
    internal class FormGroundFloorParameters : Form
    {
        /// <summary>
        /// Set at the end of the Load handler so the rows are built at most once per form instance,
        /// even if Load is raised again.
        /// </summary>
        private bool _controlesCreated = false;
        /// <summary>
        /// Set by a pick button's Tag before the form closes with Retry; SetPickedElement reads its
        /// PickInfo and then clears it.
        /// </summary>
        private EnergyParameter _pickedParam = null;

        /// <summary>
        /// Header checkboxes created only when the horizontal or vertical lambda parameter appears
        /// in the list; SetValues and SetControls expect both to exist.
        /// </summary>
        private CheckBox _checkBoxHorizontal;
        private CheckBox _checkBoxVertical;
        private NormativesManager _normativeManager = null;
        private List<EnergyParameter> _parameters = null;
        private UIApplication _revitApp = null;
        /// <summary>
        /// The elements that OK writes to. Initial control values and storage-type checks come from
        /// the first element only.
        /// </summary>
        private IEnumerable<Element> _elements = null;
        /// <summary>
        /// Stays false while SetValues runs, so the CheckedChanged events it raises cannot zero the
        /// group fields before the form has finished loading.
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// Suffix of a companion text parameter that holds the display name of a value chosen from
        /// a list.
        /// </summary>
        private const string textValueSuffix = "_text";

        private System.ComponentModel.IContainer components = null;
        internal Panel buttomnPanel;
        internal TableLayoutPanel contentTablePanel;
        internal Button buttonOK;
        internal Button buttonCancel;

        public EnergyParameter PickedParam
        {
            get
            {
                return _pickedParam;
            }
            set
            {
                _pickedParam = value;
            }
        }

        /// <summary>
        /// Chains to the four-argument constructor with the active document's ProjectInformation
        /// element as the only target.
        /// </summary>
        public FormGroundFloorParameters(List<EnergyParameter> parameters, NormativesManager normativeManager, UIApplication revitApp) : this(parameters, normativeManager, revitApp, new Element[] { revitApp.ActiveUIDocument.Document.ProjectInformation })
        {
            
        }

        /// <summary>
        /// Creates the designer controls. Localization is skipped in the designer, where the
        /// localization service is not set up.
        /// </summary>
        public FormGroundFloorParameters()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }
        }

        /// <summary>
        /// Runs this() first so the designer controls exist, then only stores its arguments; rows
        /// are not built until the Load handler runs.
        /// </summary>
        public FormGroundFloorParameters(List<EnergyParameter> parameters, NormativesManager normativeManager, UIApplication revitApp, IEnumerable<Element> elements) : this()
        {
            _revitApp = revitApp;
            _parameters = parameters;
            _normativeManager = normativeManager;
            _elements = elements;
        }

        /// <summary>
        /// Builds a drop-down list of the catalogue values for one parameter. It joins instance
        /// types to their technical parameters by instance type ID, then to normatives by normative
        /// ID, then to object types. It keeps the rows whose normative name equals param.Name,
        /// sorts them by type name and projects each to a Name/Value pair.
        /// </summary>
        private ComboBox AddComoBox(EnergyParameter param, Parameter revitParam, int rowIndex)
        {
            // The nested anonymous types stack up one level per join: c.c.c.c is the type/Name
            // pair, c.c.c.techParam the value and c.c.normative the normative.
            var list = _normativeManager.Normatives.InstanceTypes.Select(type => new { type, Name = type.TypeName })
                .Join(
                    _normativeManager.Normatives.TechnicalParameters,
                    c => c.type.ID,
                    techParam => techParam.InstanceTypeID,
                    (c, techParam) => new { c, techParam })
                .Join(
                    _normativeManager.Normatives.Normatives,
                    c => c.techParam.NormativeID,
                    normative => normative.ID,
                    (c, normative) => new { c, normative })
                .Join(
                    _normativeManager.Normatives.ObjectTypes,
                    c => c.c.c.type.ObjectTypeID,
                    obType => obType.ID,
                    (c, obType) => new { c, obType })
                .Where(c => c.c.normative.Name == param.Name)
                .OrderBy(c => c.c.c.c.Name)
                .Select(c => new { Name = c.c.c.c.type.TypeName, Value = c.c.c.techParam.Value }).ToList();

            ComboBox comboBox = new ComboBox();
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Dock = DockStyle.Fill;
            // DisplayMember and ValueMember are set before DataSource so each item shows Name and
            // SelectedValue returns Value.
            comboBox.DisplayMember = "Name";
            comboBox.ValueMember = "Value";

            // Measures the longest type name with the form's Graphics so the box is wide enough
            // for it. Max and First both need at least one matching entry.
            var longestStringLen = list.Max(val => val.Name.Length);
            string longestString = list.First(val => val.Name.Length == longestStringLen).Name;
            Graphics graphics = Graphics.FromHwnd(Handle);
            comboBox.Width = Convert.ToInt32(graphics.MeasureString(longestString, comboBox.Font).Width);

            contentTablePanel.Controls.Add(comboBox, 1, rowIndex);

            comboBox.DataSource = list;

            if (revitParam != null)
            {
                object defaultVal = null;

                // Only a Number parameter yields a double, and only a double leads to a
                // preselected item below; Int and Text values are read but never matched.
                switch (param.Type)
                {
                    case EnergyParameter.ValueType.Int:
                        defaultVal = revitParam.AsInteger();
                        break;
                    case EnergyParameter.ValueType.Number:
                        defaultVal = revitParam.AsDouble();
                        break;
                    case EnergyParameter.ValueType.Text:
                        defaultVal = revitParam.AsString();
                        break;
                }


                // The companion "_text" parameter tells apart entries that share a value. For
                // example, if two types both carry 0.35 and the text holds the second type's name,
                // the second entry is selected.
                Parameter textParam = BraviRix.ElementUtils.ParameterUtils.GetParameter(revitParam.Element, param.Name + textValueSuffix);
                if (defaultVal is double)
                {
                    object found = list.FirstOrDefault(it => it.Value == ((double)defaultVal) && (textParam == null || textParam.AsString() == it.Name));
                    if (found != null)
                    {
                        // found is typed as object, so it is cast to dynamic to let IndexOf match
                        // the list's anonymous element type.
                        comboBox.SelectedIndex = list.IndexOf((dynamic)found);
                    }
                }

            }

            return comboBox;
        }

        /// <summary>
        /// Stores the parameter that the button carries and closes with Retry, which the caller can
        /// tell apart from OK and Cancel as a request to pick an element.
        /// </summary>
        private void pickButton_Click(object sender, EventArgs e)
        {
            var pickButton = (Button)sender;
            PickedParam = pickButton.Tag as EnergyParameter;

            DialogResult = DialogResult.Retry;
            Close();
        }

        private void FormProjectParameters_Load(object sender, EventArgs e)
        {
            if (!_controlesCreated)
            {
                // A third column for pick buttons is added only when some parameter allows
                // picking.
                bool pickableItemsExist = _parameters.Any(p => p.AllowPick);
                if (pickableItemsExist)
                {
                    contentTablePanel.ColumnCount = 3;
                }
                else
                {
                    contentTablePanel.ColumnCount = 2;
                }

                // The two extra rows hold the horizontal and vertical header checkboxes.
                contentTablePanel.RowCount = _parameters.Count + 2;

               
                // pIndex advances once per loop pass. Inside a pass, i can advance twice when a
                // header is inserted, so parameters stay in list order while rows shift. For
                // example, [A, Liamda_h, B] gives row 0 A, row 1 header, row 2 Liamda_h, row 3 B.
                int pIndex = -1;

                for (int i = 0; i < contentTablePanel.RowCount; i++)
                {
                    pIndex++;
                    EnergyParameter param = _parameters[pIndex];
                    // The header goes in column 0 of the current row and i moves on, so the lambda
                    // parameter and its value land on the row below the header.
                    if (param.Name == Revit.Extentions.Common.EnergyParametersConstantsBE.Liamda_h_ParameterName)
                    {
                        _checkBoxHorizontal = new CheckBox();
                        _checkBoxHorizontal.Text = Ac.Mui.Localization.GetString("labelHorizontalEdgeInsulation");
                        _checkBoxHorizontal.Font = new Font(_checkBoxHorizontal.Font.FontFamily, _checkBoxHorizontal.Font.Size, FontStyle.Bold);
                        _checkBoxHorizontal.AutoSize = true;
                        // The handler is attached before SetValues runs, so checking the box there
                        // already calls SetControls.
                        _checkBoxHorizontal.CheckedChanged += new EventHandler(checkBoxHorizontal_CheckedChanged);
                        contentTablePanel.Controls.Add(_checkBoxHorizontal, 0, i);
                        i++;
                    }
                    else if (param.Name == Revit.Extentions.Common.EnergyParametersConstantsBE.Liamda_v_ParameterName)
                    {
                        _checkBoxVertical = new CheckBox();
                        _checkBoxVertical.Text = Ac.Mui.Localization.GetString("labelVerticalEdgeInsulation");
                        _checkBoxVertical.Font = new Font(_checkBoxVertical.Font.FontFamily, _checkBoxVertical.Font.Size, FontStyle.Bold);
                        _checkBoxVertical.AutoSize = true;
                        _checkBoxVertical.CheckedChanged += new EventHandler(checkBoxVertical_CheckedChanged);
                        contentTablePanel.Controls.Add(_checkBoxVertical, 0, i);
                        i++;
                    }


                    //energy parameter label
                    Label paramCaption = new Label();
                    paramCaption.AutoSize = true;
                    // The localized caption defaults to an empty string, so a missing translation
                    // falls back to the raw parameter name.
                    if (param.MlCode != null)
                    {
                        paramCaption.Text = Ac.Mui.Localization.GetString(param.MlCode, "");
                    }
                    if (string.IsNullOrEmpty(paramCaption.Text))
                    {
                        paramCaption.Text = param.Name;
                    }

                    paramCaption.Padding = new Padding(5);

                    contentTablePanel.Controls.Add(paramCaption, 0, i);

                    //parameter in revit
                    Parameter revitParam = BraviRix.ElementUtils.ParameterUtils.GetParameter(_elements.First(), param.Name);

                    if (param.Type == EnergyParameter.ValueType.Bool)
                    {
                        CheckBox parameterValue = new CheckBox();
                        parameterValue.Text = String.Empty;

                        if (revitParam != null)
                        {
                            // A Revit integer above zero shows as checked; OK writes the box back
                            // as 1 or 0.
                            parameterValue.Checked = revitParam.AsInteger() > 0;
                        }
                        // The control is named after the parameter so GetControlByName can find it
                        // from SetValues, SetControls, SetPickedElement and the text-box helpers.
                        parameterValue.Name = param.Name;

                        contentTablePanel.Controls.Add(parameterValue, 1, i);
                    }
                    else
                    {
                        TextBox textBoxValue = new TextBox();
                        if (revitParam != null)
                        {
                            SetTextBoxValue(ref textBoxValue, param, revitParam);
                        }
                        textBoxValue.Name = param.Name;

                        contentTablePanel.Controls.Add(textBoxValue, 1, i);
                    }

                    if (param.AllowPick && param.PickInfo != null)
                    {
                        Button pickButton = new Button();
                        pickButton.Text = Ac.Mui.Localization.GetString("buttonPickElement");
                        // A 1x1 start size with GrowAndShrink makes the button fit its text
                        // exactly.
                        pickButton.Size = new Size(1, 1);
                        pickButton.AutoSize = true;
                        pickButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                        pickButton.Tag = param;
                        // The "pb" prefix is the name SetControls looks up to enable or disable
                        // the lambda pick buttons.
                        pickButton.Name = "pb" + param.Name;
                        pickButton.Click += pickButton_Click;

                        contentTablePanel.Controls.Add(pickButton, 2, i);
                    }
                }


                // SetValues runs while isLoaded is still false, so unchecked groups keep their
                // loaded values. The closing SetControls, after isLoaded is set, then zeroes and
                // disables the groups whose checkbox stayed unchecked.
                SetValues();
                this.Location = Utilities.FormUtilities.GetFormLocationByMouse(this);
                _controlesCreated = true;
                isLoaded = true;
                SetControls();
            }
        }

        /// <summary>
        /// Shows a Revit parameter in a text box by its declared type. Numbers are converted from
        /// Revit's internal units to the parameter's display unit. Bool is not handled, and any
        /// exception leaves the box unchanged.
        /// </summary>
        private void SetTextBoxValue(ref TextBox textBoxValue, EnergyParameter localParam, Parameter p)
        {


            try
            {
                switch (localParam.Type)
                {
                    case EnergyParameter.ValueType.Int:
                        textBoxValue.Text = (p.AsInteger()).ToString();
                        break;
                    case EnergyParameter.ValueType.Number:
                        textBoxValue.Text = (UnitUtilities.MyUnit.CovertFromAPI(p.DisplayUnitType, p.AsDouble())).ToString();
                        break;
                    case EnergyParameter.ValueType.Text:
                        textBoxValue.Text = p.AsString();
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Looks up the text box, the EnergyParameter definition and the element's Revit parameter
        /// by name, then fills the box from the element through the overload above.
        /// </summary>
        private void SetTextBoxValue(Element element, string parameterName, double value)
        {
            TextBox textBoxValue = GuiControlUtils.GetControlByName(contentTablePanel.Controls, parameterName) as TextBox;
            var localParam = GetParameter(parameterName);
            Parameter p = BraviRix.ElementUtils.ParameterUtils.GetParameter(element, parameterName);
            SetTextBoxValue(ref textBoxValue, localParam, p);
        }

        /// <summary>
        /// Linear search that returns the first parameter with the given name, or null when none
        /// matches.
        /// </summary>
        private EnergyParameter GetParameter(string parameterName)
        {
            EnergyParameter localParam = null;
            try
            {
                foreach (var pm in _parameters)
                {
                    if (pm.Name == parameterName)
                    {
                        return pm;
                    }
                }
            }
            catch (Exception)
            {
            }

            return localParam;
        }

        private void checkBoxHorizontal_CheckedChanged(object sender, EventArgs e)
        {
            SetControls();
        }


        private void checkBoxVertical_CheckedChanged(object sender, EventArgs e)
        {
            SetControls();
        }

        /// <summary>
        /// Scans every element for the six group values, treating anything within 1e-6 of zero as
        /// unset. A value that is set overwrites the box, so the last element with a non-zero value
        /// wins. For example, if element 1 has Dh 0.5 and element 2 has Dh 0, the box shows 0.5 and
        /// the horizontal checkbox is checked.
        /// </summary>
        private void SetValues()
        {
            try
            {
                double valueHDh = 0;
                double valueHdH = 0;
                double valueHLambda = 0;

                double valueVDh = 0;
                double valueVdH = 0;
                double valueVLambda = 0;

                foreach (var element in _elements)
                {
                    double Dh = BraviRix.ElementUtils.ParameterUtils.GetParameterValueAsDoubleNotNullable(element, Revit.Extentions.Common.EnergyParametersConstantsBE.Dh_ParameterName);
                    double dh = BraviRix.ElementUtils.ParameterUtils.GetParameterValueAsDoubleNotNullable(element, Revit.Extentions.Common.EnergyParametersConstantsBE.d_h_ParameterName);
                    double Liamdah = BraviRix.ElementUtils.ParameterUtils.GetParameterValueAsDoubleNotNullable(element, Revit.Extentions.Common.EnergyParametersConstantsBE.Liamda_h_ParameterName);

                    double Dv = BraviRix.ElementUtils.ParameterUtils.GetParameterValueAsDoubleNotNullable(element, Revit.Extentions.Common.EnergyParametersConstantsBE.Dv_ParameterName);
                    double dv = BraviRix.ElementUtils.ParameterUtils.GetParameterValueAsDoubleNotNullable(element, Revit.Extentions.Common.EnergyParametersConstantsBE.d_v_ParameterName);
                    double Liamdav = BraviRix.ElementUtils.ParameterUtils.GetParameterValueAsDoubleNotNullable(element, Revit.Extentions.Common.EnergyParametersConstantsBE.Liamda_v_ParameterName);

                    if (Math.Abs(Dh) > 0.000001) { SetTextBoxValue(element, Revit.Extentions.Common.EnergyParametersConstantsBE.Dh_ParameterName, Dh); valueHDh = Dh; }
                    if (Math.Abs(dh) > 0.000001) { SetTextBoxValue(element, Revit.Extentions.Common.EnergyParametersConstantsBE.d_h_ParameterName, dh); valueHdH = dh; }
                    if (Math.Abs(Liamdah) > 0.000001) { SetTextBoxValue(element, Revit.Extentions.Common.EnergyParametersConstantsBE.Liamda_h_ParameterName, Liamdah); valueHLambda = Liamdah; }
                    if (Math.Abs(Dv) > 0.000001) { SetTextBoxValue(element, Revit.Extentions.Common.EnergyParametersConstantsBE.Dv_ParameterName, Dv); valueVDh = Dv; }
                    if (Math.Abs(dv) > 0.000001) { SetTextBoxValue(element, Revit.Extentions.Common.EnergyParametersConstantsBE.d_v_ParameterName, dv); valueVdH = dv; }
                    if (Math.Abs(Liamdav) > 0.000001) { SetTextBoxValue(element, Revit.Extentions.Common.EnergyParametersConstantsBE.Liamda_v_ParameterName, Liamdav); valueVLambda = Liamdav; }
                }

                // A group counts as in use when any of its three values is non-zero in any
                // element.
                if (Math.Abs(valueHDh) > 0.000001 ||
                    Math.Abs(valueHdH) > 0.000001 ||
                    Math.Abs(valueHLambda) > 0.000001)
                {
                    _checkBoxHorizontal.Checked = true;
                }

                if (Math.Abs(valueVDh) > 0.000001 ||
                    Math.Abs(valueVdH) > 0.000001 ||
                    Math.Abs(valueVLambda) > 0.000001)
                {
                    _checkBoxVertical.Checked = true;
                }

                SetControls();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Enables a group's three text boxes and its pick button while its checkbox is checked.
        /// Once the form is loaded, an unchecked group instead has its boxes set to "0" and
        /// disabled. OK still reads disabled boxes, so unchecking a group writes zeros to those
        /// parameters. Any exception is swallowed.
        /// </summary>
        private void SetControls()
        {
            try
            {
                if (_checkBoxHorizontal.Checked)
                {
                    var control = contentTablePanel.Controls;
                    GuiControlUtils.GetControlByName(control, Revit.Extentions.Common.EnergyParametersConstantsBE.Dh_ParameterName).Enabled = true;
                    GuiControlUtils.GetControlByName(control, Revit.Extentions.Common.EnergyParametersConstantsBE.d_h_ParameterName).Enabled = true;
                    GuiControlUtils.GetControlByName(control, Revit.Extentions.Common.EnergyParametersConstantsBE.Liamda_h_ParameterName).Enabled = true;
                    GuiControlUtils.GetControlByName(control, "pb" + Revit.Extentions.Common.EnergyParametersConstantsBE.Liamda_h_ParameterName).Enabled = true;
                }
                else if (isLoaded)
                {
                    TextBox textBoxValue = GuiControlUtils.GetControlByName(contentTablePanel.Controls, Revit.Extentions.Common.EnergyParametersConstantsBE.Dh_ParameterName) as TextBox;
                    textBoxValue.Text = "0";
                    textBoxValue.Enabled = false;

                    TextBox textBoxValueh = GuiControlUtils.GetControlByName(contentTablePanel.Controls, Revit.Extentions.Common.EnergyParametersConstantsBE.d_h_ParameterName) as TextBox;
                    textBoxValueh.Text = "0";
                    textBoxValueh.Enabled = false;

                    TextBox textBoxValueLiamdah = GuiControlUtils.GetControlByName(contentTablePanel.Controls, Revit.Extentions.Common.EnergyParametersConstantsBE.Liamda_h_ParameterName) as TextBox;
                    textBoxValueLiamdah.Text = "0";
                    textBoxValueLiamdah.Enabled = false;

                    GuiControlUtils.GetControlByName(contentTablePanel.Controls, "pb" + Revit.Extentions.Common.EnergyParametersConstantsBE.Liamda_h_ParameterName).Enabled = false;
                }

                if (_checkBoxVertical.Checked)
                {
                    var control = contentTablePanel.Controls;
                    GuiControlUtils.GetControlByName(control, Revit.Extentions.Common.EnergyParametersConstantsBE.Dv_ParameterName).Enabled = true;
                    GuiControlUtils.GetControlByName(control, Revit.Extentions.Common.EnergyParametersConstantsBE.d_v_ParameterName).Enabled = true;
                    GuiControlUtils.GetControlByName(control, Revit.Extentions.Common.EnergyParametersConstantsBE.Liamda_v_ParameterName).Enabled = true;
                    GuiControlUtils.GetControlByName(control, "pb" + Revit.Extentions.Common.EnergyParametersConstantsBE.Liamda_v_ParameterName).Enabled = true;
                }
                else if (isLoaded)
                {
                    TextBox textBoxValue = GuiControlUtils.GetControlByName(contentTablePanel.Controls, Revit.Extentions.Common.EnergyParametersConstantsBE.Dv_ParameterName) as TextBox;
                    textBoxValue.Text = "0";
                    textBoxValue.Enabled = false;

                    TextBox textBoxValueh = GuiControlUtils.GetControlByName(contentTablePanel.Controls, Revit.Extentions.Common.EnergyParametersConstantsBE.d_v_ParameterName) as TextBox;
                    textBoxValueh.Text = "0";
                    textBoxValueh.Enabled = false;

                    TextBox textBoxValueLiamdah = GuiControlUtils.GetControlByName(contentTablePanel.Controls, Revit.Extentions.Common.EnergyParametersConstantsBE.Liamda_v_ParameterName) as TextBox;
                    textBoxValueLiamdah.Text = "0";
                    textBoxValueLiamdah.Enabled = false;

                    GuiControlUtils.GetControlByName(contentTablePanel.Controls, "pb" + Revit.Extentions.Common.EnergyParametersConstantsBE.Liamda_v_ParameterName).Enabled = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The Cancel button gets no Tag in InitializeComponent, so the cast yields null and
        /// PickedParam is cleared before the form closes with Cancel.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Button pickButton = (Button)sender;
            EnergyParameter param = (EnergyParameter)pickButton.Tag;
            PickedParam = param;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Fills from the picked element every parameter whose PickInfo shares PickedParam's
        /// selected element ID, so one pick can fill several related boxes. PickedParam must be set
        /// on entry, as pickButton_Click does, and is cleared on exit.
        /// </summary>
        public void SetPickedElement(Element element)
        {
            List<EnergyParameter> selectedParameters = _parameters.Where(par => par.PickInfo != null && par.PickInfo.SelectedElementId == PickedParam.PickInfo.SelectedElementId).ToList();
            foreach (var param in selectedParameters)
            {
                int i = _parameters.IndexOf(param);
                if (i > -1)
                {
                    var control = GuiControlUtils.GetControlByName(contentTablePanel.Controls, param.Name);

                    // Only free-entry text boxes are filled, and only when the first element
                    // stores the parameter as a double.
                    if (!param.SelectFromList && control is TextBox)
                    {
                        var elementParam = BraviRix.ElementUtils.ParameterUtils.GetParameter(_elements.First(), param.Name);
                        if (elementParam != null && elementParam.StorageType == StorageType.Double)
                        {
                            var textBoxValue = (TextBox)control;
                            SetTextBoxValue(ref textBoxValue, param.PickInfo.ValueExpression, elementParam, element);
                        }
                    }
                }
            }
            PickedParam = null;
        }

        /// <summary>
        /// Derives a number from the picked element according to the expression. Any other
        /// expression returns early and leaves the box as it was; exceptions are swallowed.
        /// </summary>
        private void SetTextBoxValue(ref TextBox textBox, string ValueExpression, Parameter parameter, Element element)
        {
            try
            {
                DisplayUnitType unitType = parameter.DisplayUnitType;
                double parameterValue = 0;
                switch (ValueExpression)
                {
                    case "Width":
                        // "Width" is read from the instance or its type, then converted to the
                        // target parameter's display unit.
                        double widthInternal = (double)BraviRix.ElementUtils.ParameterUtils.GetParameterValueInstaceOrType(element, "Width");
                        parameterValue = UnitUtilities.MyUnit.CovertFromAPI(unitType, widthInternal);
                        break;
                    case "UValue*Width":
                        double widthInternal2 = (double)BraviRix.ElementUtils.ParameterUtils.GetParameterValueInstaceOrType(element, "Width");
                        // The U-value is multiplied by the width in metres whatever the target's
                        // display unit. For example, a U-value of 0.35 and a width of 0.25 m give
                        // 0.0875, shown as 0.09.
                        double widthInMetre = UnitUtilities.MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, widthInternal2);
                        parameterValue = Analysis.EnergyCalculator.GetUvalue(element) * widthInMetre;
                        break;
                    default:
                        return;
                }

                // The number is rounded to two decimals and formatted with the current culture,
                // which Double.TryParse in buttonOk_Click also uses.
                textBox.Text = Math.Round(parameterValue, 2).ToString();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Walks the table rows and reads the control in column 1. Header rows have nothing there,
        /// so pIndex advances only on parameter rows and stays aligned with _parameters in the
        /// order the Load handler used.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            int pIndex = -1;
            for (int i = 0; i < contentTablePanel.RowCount; i++)
            {
                var comp = contentTablePanel.GetControlFromPosition(1, i);
                if (comp != null)
                {
                    pIndex++;
                    EnergyParameter param = _parameters[pIndex];
                    // Each value is written to every element that has the parameter. Elements
                    // without it are skipped. A number that does not parse keeps the form open on
                    // its box; Cancel then rolls back what was written.
                    foreach (var element in _elements)
                    {
                        Parameter revitParameter = BraviRix.ElementUtils.ParameterUtils.GetParameter(element, param.Name);

                        if (revitParameter != null)
                        {
                            if (comp is TextBox)
                            {
                                var textBox = (TextBox)comp;
                                switch (param.Type)
                                {
                                    case EnergyParameter.ValueType.Int:
                                        if (!Int32.TryParse(textBox.Text, out int intValue))
                                        {
                                            textBox.Focus();
                                            return;
                                        }
                                        revitParameter.Set(intValue);
                                        break;
                                    case EnergyParameter.ValueType.Number:
                                        if (!Double.TryParse(textBox.Text, out double number))
                                        {
                                            textBox.Focus();
                                            return;
                                        }
                                        // Converts the typed number from the parameter's display
                                        // unit back to Revit's internal units, the reverse of
                                        // CovertFromAPI in SetTextBoxValue.
                                        double value = UnitUtilities.MyUnit.CovertToAPI(number, revitParameter.DisplayUnitType);
                                        revitParameter.Set(value);
                                        break;
                                    case EnergyParameter.ValueType.Text:
                                        revitParameter.Set(textBox.Text);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if (comp is ComboBox)
                            {
                                ComboBox comboBox = (ComboBox)comp;
                                switch (param.Type)
                                {
                                    case EnergyParameter.ValueType.Int:
                                        revitParameter.Set(Convert.ToInt32(comboBox.SelectedValue));
                                        break;
                                    case EnergyParameter.ValueType.Number:
                                        var valueNumber = UnitUtilities.MyUnit.CovertToAPI(Convert.ToDouble(comboBox.SelectedValue), revitParameter.DisplayUnitType);
                                        revitParameter.Set(valueNumber);
                                        break;
                                    case EnergyParameter.ValueType.Text:
                                        revitParameter.Set(Convert.ToString(comboBox.SelectedValue));
                                        break;
                                    default:
                                        break;
                                }
                                // Besides the value, the chosen entry's display text goes to the
                                // companion "_text" parameter when the element has one, which lets
                                // AddComoBox reselect the same entry later.
                                Autodesk.Revit.DB.Parameter textRevitParam = BraviRix.ElementUtils.ParameterUtils.GetParameter(element, param.Name + textValueSuffix);
                                if (textRevitParam != null)
                                {
                                    textRevitParam.Set(comboBox.Text);
                                }
                            }
                            else if (comp is CheckBox)
                            {
                                CheckBox checkBox = ((CheckBox)comp);
                                revitParameter.Set(checkBox.Checked ? 1 : 0);
                            }
                        }
                    }
                }             
            }

            // The document is regenerated once, after every row has been written.
            BraviRix.ElementUtils.DocumentRefreshUtils.RegenerateDocument(_revitApp.ActiveUIDocument.Document);

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Disposes the designer component container, if any, before the base form; base.Dispose
        /// runs even if that throws.
        /// </summary>
        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Creates the fixed OK/Cancel panel docked at the bottom and an auto-sizing table that
        /// fills the rest. The table's column and row counts set here are replaced in the Load
        /// handler.
        /// </summary>
        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.buttomnPanel = new Panel();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.contentTablePanel = new TableLayoutPanel();
            this.buttomnPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttomnPanel
            // 
            this.buttomnPanel.Controls.Add(this.buttonOK);
            this.buttomnPanel.Controls.Add(this.buttonCancel);
            this.buttomnPanel.Dock = DockStyle.Bottom;
            this.buttomnPanel.Location = new Point(0, 12);
            this.buttomnPanel.Name = "buttomnPanel";
            this.buttomnPanel.Size = new Size(277, 40);
            this.buttomnPanel.TabIndex = 1;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Location = new Point(106, 10);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.Location = new Point(187, 10);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // contentTablePanel
            // 
            this.contentTablePanel.AutoSize = true;
            this.contentTablePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.contentTablePanel.ColumnCount = 3;
            this.contentTablePanel.ColumnStyles.Add(new ColumnStyle());
            this.contentTablePanel.ColumnStyles.Add(new ColumnStyle());
            this.contentTablePanel.ColumnStyles.Add(new ColumnStyle());
            this.contentTablePanel.Dock = DockStyle.Fill;
            this.contentTablePanel.Location = new Point(0, 0);
            this.contentTablePanel.Name = "contentTablePanel";
            this.contentTablePanel.RowCount = 1;
            this.contentTablePanel.RowStyles.Add(new RowStyle());
            this.contentTablePanel.Size = new Size(277, 12);
            this.contentTablePanel.TabIndex = 2;
            // 
            // FormGroundFloorParameters
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ClientSize = new Size(277, 52);
            this.Controls.Add(this.contentTablePanel);
            this.Controls.Add(this.buttomnPanel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormGroundFloorParameters";
            this.ShowIcon = false;
            this.Text = "FormGroundFloorParameters";
            this.Load += new EventHandler(this.FormProjectParameters_Load);
            this.buttomnPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
