/*
 * Shows a modal browser of grouped analytical spaces. ShowDialog checks the browser's controller
 * and has it load the supplied DataTable. It then hides some context-menu entries and the dynamic
 * panel, gives the controller the energy detail model and its tree and form event handlers, and
 * opens the dialog. When a tree node is selected, AfterSelect fills the grid with the DataTable
 * that the node's commands return.
 */
using System.Collections.Generic;
using System.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using BraviRix.Revit.Extentions.Common;
using BraviRix.Revit.Extentions.Common.Controls;
using BraviRix.Revit.Extentions.Common.Interfaces;
using BraviRix.Revit.BuildingEnergy.Analysis.Controllers;

namespace BraviRix.Revit.BuildingEnergy.Analysis.Forms
{
    public class FormAnalyticalSpaces : FormModifyElementsGroupingByParametersCompact, ITreeViewNodeCommandsProceeder
    {
        private acEnergyAnalysisDetailModel _detailModel;
        public FormAnalyticalSpaces(UIApplication uiApp, string caption, ElementInfoControler4SelectedParameters controller, acEnergyAnalysisDetailModel detailModel)
            : base(uiApp, caption, controller)
        {
            _detailModel = detailModel;
        }

        /// <summary>
        /// Returns Cancel without showing anything when the browser's controller is not an
        /// AnalyticalSpacesController, or when that controller fails to load the browser from the
        /// data table.
        /// </summary>
        public DialogResult ShowDialog(List<Document> allDocuments, DataTable data)
        {
            ElementBrowserCompact bidBrowerdata = GetElementBrowser();

            bidBrowerdata.AddBidGoupingParameters = false;

            AnalyticalSpacesController controller = bidBrowerdata.controler as AnalyticalSpacesController;
            if (controller == null)
                return DialogResult.Cancel;

            if (!controller.InitElementBrowserData(this, _uiApp, data, ref bidBrowerdata))
                return DialogResult.Cancel;

            ElementBrowserCompact browerdata = bidBrowerdata;

            // These context-menu entries are looked up by their key names and hidden for this
            // dialog, along with the dynamic section panel below.
            bidBrowerdata.bidBrowser.GridContextMenu.Items["miUnhideHiddenElements"].Visible = false;
            bidBrowerdata.bidBrowser.GridContextMenu.Items["miIsolateSelectedElementsInActiveView"].Visible = false;
            bidBrowerdata.bidBrowser.GridContextMenu.Items["miShowElementById"].Visible = false;
            bidBrowerdata.bidBrowser.GridContextMenu.Items["miSeparator"].Visible = false;

            bidBrowerdata.pnDynamicSection.Visible = false;

            IFormModifyElementsGroupingByParametersControllerCompact mesuraController = bidBrowerdata.controler as IFormModifyElementsGroupingByParametersControllerCompact;

            if (mesuraController != null)
            {
                mesuraController.InitController(ref browerdata);
            }

            IsLoaded = true;

            AnalyticalSpacesController spacesController = bidBrowerdata.controler as AnalyticalSpacesController;
            if (spacesController != null)
            {
                IsLoaded = false;

                // The detail model is assigned before the handlers are attached, so it is already
                // in place when the form's Shown event or a tree expansion reaches the controller.
                spacesController.DetailModel = _detailModel;

                bidBrowerdata.bidBrowser.TreeView.BeforeExpand += spacesController.TreeView_BeforeExpand;
                this.Shown += spacesController.Form_Shown;
            }

            return base.ShowDialog();
        }

        public void AfterSelect(ref DataGridView dataGridView, TreeNode node)
        {
            // The grid is cleared first, so a node whose Tag holds no TreeViewNodeCommands leaves
            // it empty rather than still showing the previous node's rows.
            dataGridView.DataSource = null;
            TreeViewNodeCommands commands = node.Tag as TreeViewNodeCommands;
            if (commands != null)
            {
                DataTable dataTable = commands.GetCommandValue(TreeViewNodeCommandType.GetValue_DataTable) as DataTable;
                dataGridView.DataSource = dataTable;
            }
        }
    }

}
