using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Collects the wizards named by the *.nav files in the wizards folder. Each file is XML:
    /// <code>
    /// &lt;wizard_navigation&gt;
    ///   &lt;wizard&gt;
    ///     &lt;title&gt;Setup-Add-Router&lt;/title&gt;
    ///     &lt;html_file&gt;AddRouter.htm&lt;/html_file&gt;
    ///   &lt;/wizard&gt;
    ///   ...
    /// &lt;/wizard_navigation&gt;
    /// </code>
    /// A file may list several wizards. The title orders the Wizards menu, and the text after its
    /// first '-' becomes the menu text. A relative html_file is taken relative to the folder of
    /// the .nav file. Each successful load adds to the wizards already loaded.
    /// </summary>
    public class WizardNavigation
    {
        public class WizardEntry
        {
            public string wizardTitle;
            public string wizardHTMLFile;
            /// <summary>
            /// The .nav file the entry came from.
            /// </summary>
            public string navigationFile;
        }

        private List<WizardEntry> _wizards = new List<WizardEntry>();

        public WizardNavigation()
        {
        }

        /// <summary>
        /// Adds the wizards of one .nav file. A file that cannot be read as XML, or a wizard with
        /// no title or HTML file, gives PARSE_ERROR and adds nothing from that file.
        /// </summary>
        public LoadDefinitionResult LoadNavigationDefinition(string navigationFile)
        {
            if (String.IsNullOrEmpty(navigationFile) || !File.Exists(navigationFile))
                return LoadDefinitionResult.FILE_MISSING;

            List<WizardEntry> entries = new List<WizardEntry>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(navigationFile);

                if (doc.DocumentElement == null || doc.DocumentElement.Name != "wizard_navigation")
                {
                    Trace.LogError("Wizard navigation file " + navigationFile + " has no wizard_navigation element.");
                    return LoadDefinitionResult.PARSE_ERROR;
                }

                string folder = Path.GetDirectoryName(Path.GetFullPath(navigationFile));

                foreach (XmlNode node in doc.DocumentElement.SelectNodes("wizard"))
                {
                    XmlNode titleNode = node.SelectSingleNode("title");
                    XmlNode htmlNode = node.SelectSingleNode("html_file");
                    string title = titleNode != null ? titleNode.InnerText.Trim() : null;
                    string html = htmlNode != null ? htmlNode.InnerText.Trim() : null;

                    if (String.IsNullOrEmpty(title) || String.IsNullOrEmpty(html))
                    {
                        Trace.LogError("Wizard navigation file " + navigationFile + ": a wizard needs a title and an html_file.");
                        return LoadDefinitionResult.PARSE_ERROR;
                    }

                    if (!Path.IsPathRooted(html))
                        html = Path.Combine(folder, html);

                    entries.Add(new WizardEntry { wizardTitle = title, wizardHTMLFile = html, navigationFile = navigationFile });
                }
            }
            catch (Exception ex)
            {
                Trace.LogError("Wizard navigation file " + navigationFile + ": " + ex.Message);
                return LoadDefinitionResult.PARSE_ERROR;
            }

            _wizards.AddRange(entries);
            return LoadDefinitionResult.OK;
        }

        public List<WizardEntry> GetWizards()
        {
            return _wizards;
        }
    }
}
