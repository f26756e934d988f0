using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Loads the function catalogue for the Function Assistant. The file is XML:
    /// <![CDATA[
    /// <Functions>
    ///   <version>1</version>
    ///   <function>
    ///     <name>NAME</name>
    ///     <parameter>first</parameter>   (one element per parameter, in call order)
    ///     <description>text</description>
    ///   </function>
    ///   ...
    /// </Functions>
    /// ]]>
    /// Element names are matched without case. Functions are listed sorted by name.
    /// </summary>
    public class FunctionDefinition
    {
        private List<FunctionDefEntry> _functionList = new List<FunctionDefEntry>();

        /// <summary>
        /// Returns OK, FILE_MISSING or PARSE_ERROR. The list is replaced only by a file that
        /// parses completely.
        /// </summary>
        public LoadDefinitionResult LoadDefinition(string definitionFile)
        {
            if (string.IsNullOrEmpty(definitionFile) || !File.Exists(definitionFile))
                return LoadDefinitionResult.FILE_MISSING;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(definitionFile, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    doc.Load(reader);
                }

                XmlElement root = doc.DocumentElement;
                if (root == null || !string.Equals(root.Name, "Functions", StringComparison.OrdinalIgnoreCase))
                    throw new Exception("Root element <Functions> expected");

                List<FunctionDefEntry> list = new List<FunctionDefEntry>();
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node.NodeType != XmlNodeType.Element)
                        continue;
                    string nodeName = node.Name.ToLowerInvariant();
                    if (nodeName == "version")
                    {
                        if (node.InnerText.Trim() != "1")
                            throw new Exception("Unrecognized/unsupported version " + node.InnerText.Trim());
                        continue;
                    }
                    if (nodeName != "function")
                        continue;

                    string name = null;
                    string description = "";
                    List<string> parameters = new List<string>();
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        if (child.NodeType != XmlNodeType.Element)
                            continue;
                        switch (child.Name.ToLowerInvariant())
                        {
                            case "name":
                                name = child.InnerText.Trim();
                                break;
                            case "parameter":
                                parameters.Add(child.InnerText.Trim());
                                break;
                            case "description":
                                description = child.InnerText.Trim();
                                break;
                        }
                    }
                    if (string.IsNullOrEmpty(name))
                        throw new Exception("Function without a name");
                    list.Add(new FunctionDefEntry(name, parameters, description));
                }

                list.Sort((a, b) => string.Compare(a.FunctionName, b.FunctionName, StringComparison.OrdinalIgnoreCase));
                _functionList = list;
                return LoadDefinitionResult.OK;
            }
            catch (Exception err)
            {
                Trace.LogError("Problem encountered while reading function definition file " + definitionFile + ": " + err.Message);
                return LoadDefinitionResult.PARSE_ERROR;
            }
        }

        /// <summary>
        /// A copy of the list, so the assistant's list is not changed by a later load.
        /// </summary>
        public List<FunctionDefEntry> GetFunctionDefinitionList()
        {
            return new List<FunctionDefEntry>(_functionList);
        }
    }
}
