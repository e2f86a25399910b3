// Stand-in for the maker's framework: packages, components and the About box.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Ac.Products
{
    public class ComponentParameter
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class ComponentParameters : List<ComponentParameter>
    {
        /// <summary>The value of the key, or null when the component has no such parameter.</summary>
        public string GetValue(string key)
        {
            return Find(p => p.Key == key)?.Value;
        }
    }

    public class Component
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public ComponentParameters Parameters { get; } = new ComponentParameters();
    }

    public class Package
    {
        public string Name { get; set; } = "";
        public string Version { get; set; } = "";
    }

    public class InstalledPackage : Package
    {
        public string Language { get; set; } = "en";
    }
}

namespace Ac.Products.Licence
{
    public static class Manager
    {
        /// <summary>The About box: package name, version, component id, and a licence button on request.</summary>
        public static void ShowAboutInfo(InstalledPackage installedPackage, Package package, string componentId, string additionalInfo, bool showLicButton)
        {
            using (var form = new Form { Name = "AboutBox", Text = "About " + package.Name, Size = new Size(380, 200), StartPosition = FormStartPosition.CenterScreen })
            {
                var text = new Label
                {
                    Name = "labelAbout",
                    Dock = DockStyle.Fill,
                    Text = package.Name + "\r\nVersion " + package.Version + "\r\nComponent " + componentId + "\r\n" + additionalInfo
                };
                var ok = new Button { Name = "buttonOk", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(text);
                form.Controls.Add(ok);
                if (showLicButton)
                    form.Controls.Add(new Button { Name = "buttonLicence", Text = "Licence...", Dock = DockStyle.Bottom });
                form.AcceptButton = ok;
                form.ShowDialog();
            }
        }
    }
}
