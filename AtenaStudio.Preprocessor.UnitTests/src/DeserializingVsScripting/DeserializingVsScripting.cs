/*
 * Checks that replaying a project's stored script rebuilds the same project that the saved file
 * describes. The .pre file is loaded as XML and the text of its ScriptHistory element is run
 * through the script command. The project that results is written to XML in memory. Both trees are
 * then walked side by side, comparing attributes, leaf text and child counts while skipping listed
 * element and attribute names. The file path is handed to the shared test helper first, and its
 * complex test runs once the comparison passes.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.UnitTests.DeserializingVsScripting
{
    /// <summary>
    /// Base for the test classes that each point checkCommon at one folder of example projects.
    /// </summary>
    public abstract class DeserializingVsScripting
    {
        public DeserializingVsScripting()
        {
        }

        /// <summary>
        /// Callers may pass extra element or attribute names to skip on top of the fixed lists
        /// below; null adds none.
        /// </summary>
        protected void checkCommon(string filePath, string[] specialExceptElementNames = null,
            string[] specialExceptAttributeNames = null)
        {
            // Stored on the shared helper so that RunComplexTest at the end works on the same
            // file.
            CommonUnitTestsClass.TestedProjectFilePath = filePath;

            // Skipped elements are neither compared nor descended into, so nothing beneath them is
            // checked. ScriptHistory is among them because it is the replay's input rather than
            // its output.
            var exceptElementNames = new List<string>()
            {
                "UserSettings",
                "Scenes",
                "Layout",
                "ScriptHistory"
            };

            var exceptAttributeNames = new List<string>()
            {
                "Color",
                "NextId"
            };

            if (specialExceptElementNames != null)
                exceptElementNames.AddRange(specialExceptElementNames);

            if (specialExceptAttributeNames != null)
                exceptAttributeNames.AddRange(specialExceptAttributeNames);

            // PRE PROJECT
            XDocument preDocument = XDocument.Load(filePath, LoadOptions.SetLineInfo);
            Assert.IsNotNull(preDocument);

            XElement preProjectElement = preDocument.Element("Project");
            Assert.IsNotNull(preProjectElement);

            Assert.AreEqual(preDocument.Elements().Count(), 1);

            // PRE SCRIPT
            XElement preScriptElement = preProjectElement.Element("ScriptHistory");
            Assert.IsNotNull(preScriptElement);

            var preScript = preScriptElement.Value;

            // Set before the script runs, so the replay sees the same project name and folder as
            // the loaded file.
            ProjectSettings.Instance.ProjectName = System.IO.Path.GetFileNameWithoutExtension(filePath);
            ProjectSettings.Instance.ProjectDirectoryPath = System.IO.Path.GetDirectoryName(filePath);

            ScriptExecuteCommand.Instance.Execute(preScript);

            MemoryStream stream = new MemoryStream();
            XmlWriter xmlWriter = XmlWriter.Create(stream);

            PreProject.Instance.SaveToWriter(xmlWriter,
                DataCenter.Instance.Serialize,
                 null,
                T3dGlobalOptions.Instance.Serialize, 
                null,
                ScriptManager.Instance.Serialize);

            // Without the flush, output buffered in the writer might not have reached the stream
            // yet, and the load below could read an incomplete document.
            xmlWriter.Flush();

            // The stream is rewound, because writing left its position at the end.
            stream.Position = 0;
            XDocument postDocument = XDocument.Load(stream, LoadOptions.SetLineInfo);
            Assert.IsNotNull(postDocument);

            Assert.AreEqual(postDocument.Elements().Count(), 1);

            XElement postProjectElement = postDocument.Element("Project");
            Assert.IsNotNull(postProjectElement);

            // Depth-first comparison driven by an explicit stack of (loaded, regenerated) element
            // pairs, with no recursion.
            Stack<(XElement, XElement)> elementPairs = new Stack<(XElement, XElement)>();
            elementPairs.Push((preProjectElement, postProjectElement));

            while (elementPairs.Count > 0)
            {
                var elements = elementPairs.Pop();

                var preAttributes = elements.Item1.Attributes()
                    .Where(a => !exceptAttributeNames.Contains(a.Name.LocalName));

                var postAttributes = elements.Item2.Attributes()
                    .Where(a => !exceptAttributeNames.Contains(a.Name.LocalName));

                // Counts are compared first so that the loop below, which looks each loaded
                // attribute up by local name, also catches extra attributes on the regenerated
                // side.
                Assert.AreEqual(preAttributes.Count(), postAttributes.Count());

                foreach (var preAttribute in preAttributes)
                {
                    var postAttribute = postAttributes.FirstOrDefault(a => a.Name.LocalName == preAttribute.Name.LocalName);
                    Assert.IsNotNull(postAttribute);

                    Assert.AreEqual(preAttribute.Value, postAttribute.Value);
                }

                // Text is compared only when both elements are leaves.
                if (elements.Item1.Elements().Count() == 0 && elements.Item2.Elements().Count() == 0)
                {
                    if (elements.Item1.Value != null && elements.Item2.Value != null)
                    {
                        // Compared line by line after splitting on "\n". For example, "a\nb" gives
                        // two entries, and a trailing newline adds one more empty entry, so the
                        // line counts would differ.
                        var preValueStrings = elements.Item1.Value.Split(new string[] { "\n" }, StringSplitOptions.None);
                        var postValueStrings = elements.Item2.Value.Split(new string[] { "\n" }, StringSplitOptions.None);
                        Assert.AreEqual(preValueStrings.Length, postValueStrings.Length);

                        for (int i = 0; i < preValueStrings.Length; i++)
                        {
                            Assert.AreEqual(preValueStrings[i], postValueStrings[i]);
                        }

                    }
                    else
                    {
                        Assert.IsNull(elements.Item1.Value);
                        Assert.IsNull(elements.Item2.Value);
                    }
                }

                // Children are paired by position after filtering, not by name, so a change in
                // their order fails the test.
                var preChildElements = elements.Item1.Elements()
                    .Where(e => !exceptElementNames.Contains(e.Name.LocalName));

                var postChildElements = elements.Item2.Elements()
                    .Where(e => !exceptElementNames.Contains(e.Name.LocalName));

                Assert.AreEqual(preChildElements.Count(), postChildElements.Count());

                int j = 0;
                foreach (var preChildElement in preChildElements)
                {
                    var postChildElement = postChildElements.ElementAt(j);
                    Assert.IsNotNull(postChildElement);

                    elementPairs.Push((preChildElement, postChildElement));

                    j++;
                }
            }

            // Runs only once every pair has matched, since any failed assert ends the method
            // first.
            CommonUnitTestsClass.RunComplexTest();
        }
    }
}
