// The start: what the host does around a command. It opens the model into the stand-in document,
// sets the AppDomain values the host sets, selects the given ids, calls the command's Execute and
// reports every parameter value the run changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace BuildingEnergyHost
{
    public class Host
    {
        public static readonly string PluginFolder = Path.GetDirectoryName(typeof(BraviRix.Revit.BuildingEnergy.CurrentPackage).Assembly.Location);

        private Dictionary<Parameter, string> before = new Dictionary<Parameter, string>();
        private List<Element> elementsBefore = new List<Element>();

        public Host(string modelPath, string libraryPath = null)
        {
            Document = ModelFile.Open(modelPath);
            UiApp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application(), Document);
            AppDomain.CurrentDomain.SetData("PelreLiaRevitBidExtentionsC18.LibraryPath", libraryPath ?? Path.Combine(PluginFolder, "Library"));
            AppDomain.CurrentDomain.SetData("SmartDockDesiredLanguage", "en");
        }

        public Document Document { get; }
        public UIApplication UiApp { get; }

        public Result Run(string commandName, params int[] selectedIds)
        {
            UiApp.ActiveUIDocument.Selection.SetElementIds(selectedIds.Select(i => new ElementId(i)).ToList());
            before = AllParameters().ToDictionary(p => p, p => p.AsValueString());
            elementsBefore = Document.Elements.ToList();
            var type = typeof(BraviRix.Revit.BuildingEnergy.CurrentPackage).Assembly.GetType("BraviRix.Revit.BuildingEnergy.Commands." + commandName, true);
            var command = (IExternalCommand)Activator.CreateInstance(type);
            string message = "";
            return command.Execute(new ExternalCommandData(UiApp), ref message, new ElementSet());
        }

        private IEnumerable<Parameter> AllParameters()
        {
            return Document.Elements.SelectMany(e => e.Parameters.Cast<Parameter>());
        }

        /// <summary>Each element added or deleted, and each parameter whose value differs from before the run: "id name: old -> new".</summary>
        public List<string> Changes()
        {
            var changes = Document.Elements.Except(elementsBefore).Select(e => string.Format("{0} {1} added", e.Id, e.GetType().Name))
                .Concat(elementsBefore.Except(Document.Elements).Select(e => string.Format("{0} {1} deleted", e.Id, e.GetType().Name))).ToList();
            foreach (var p in AllParameters())
            {
                string now = p.AsValueString();
                bool known = before.TryGetValue(p, out string old);
                if (!known || old != now)
                    changes.Add(string.Format("{0} {1} {2}: {3} -> {4}", p.Element.Id, p.Element.GetType().Name, p.Definition.Name, known ? old ?? "(none)" : "(new)", now ?? "(none)"));
            }
            return changes;
        }
    }

    /// <summary>
    /// The user in front of the dialogs: each dialog the command opens is handed to the answer
    /// (which may fill it in and press a button); without an answer its default button is
    /// pressed. A dialog still open after that is closed.
    /// </summary>
    public class DialogAnswerer : IDisposable
    {
        private readonly Timer timer = new Timer { Interval = 300 };
        private readonly Func<Form, bool> answer;

        public DialogAnswerer(Func<Form, bool> answer = null)
        {
            this.answer = answer;
            timer.Tick += (s, e) => Tick();
            timer.Start();
        }

        public List<string> Seen { get; } = new List<string>();

        private void Tick()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList())
            {
                Seen.Add(form.Text);
                Console.WriteLine("[Dialog] " + form.Text);
                if (answer != null)
                {
                    if (!answer(form))
                        form.Close();
                }
                else
                {
                    form.AcceptButton?.PerformClick();
                    if (form.Visible)
                        form.Close();
                }
            }
        }

        public void Dispose() { timer.Dispose(); }
    }

    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: BuildingEnergyHost.exe MODEL.xml COMMAND [ELEMENT_ID...] [--confirm-dialogs]");
                return 2;
            }
            var host = new Host(args[0]);
            var ids = args.Skip(2).Where(a => !a.StartsWith("--")).Select(int.Parse).ToArray();
            using (args.Contains("--confirm-dialogs") ? new DialogAnswerer() : null)
            {
                Result result = host.Run(args[1], ids);
                Console.WriteLine("Result: " + result);
            }
            foreach (string change in host.Changes()) Console.WriteLine(change);
            return 0;
        }
    }
}
