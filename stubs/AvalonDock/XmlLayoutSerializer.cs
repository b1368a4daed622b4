// Stand-in for AvalonDock 4.x (AvalonDock.Layout.Serialization): reads and writes the layout as XML
// (LayoutRoot/RootPanel/LayoutPanel/LayoutDocumentPane/LayoutAnchorablePane/LayoutAnchorable).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;

namespace AvalonDock.Layout.Serialization
{
    public class LayoutSerializationCallbackEventArgs : EventArgs
    {
        public LayoutSerializationCallbackEventArgs(LayoutContent model, object previousContent)
        {
            Model = model;
            Content = previousContent;
        }

        public bool Cancel { get; set; }

        public LayoutContent Model { get; }

        /// <summary>The content shown for the model; set by the callback.</summary>
        public object Content
        {
            get => Model.Content;
            set => Model.Content = value;
        }
    }

    public class XmlLayoutSerializer
    {
        public XmlLayoutSerializer(DockingManager manager)
        {
            Manager = manager;
        }

        public DockingManager Manager { get; }

        public event EventHandler<LayoutSerializationCallbackEventArgs> LayoutSerializationCallback;

        public void Serialize(XmlWriter writer) => ToXml(Manager.Layout).WriteTo(writer);

        public void Serialize(Stream stream)
        {
            using (var writer = XmlWriter.Create(stream)) Serialize(writer);
        }

        public void Serialize(string filepath)
        {
            using (var stream = File.Create(filepath)) Serialize(stream);
        }

        public void Deserialize(Stream stream) => Deserialize(XElement.Load(stream));

        public void Deserialize(XmlReader reader) => Deserialize(XElement.Load(reader));

        public void Deserialize(string filepath)
        {
            using (var stream = File.OpenRead(filepath)) Deserialize(stream);
        }

        private void Deserialize(XElement rootElement)
        {
            var root = new LayoutRoot();
            // Only RootPanel is read under LayoutRoot; the side panels, floating windows and
            // hidden list that AvalonDock also keeps under LayoutRoot are not read by this stub.
            var panelElement = rootElement.Element("RootPanel");
            root.RootPanel = panelElement != null ? (LayoutPanel)ReadElement(panelElement) : new LayoutPanel(new LayoutDocumentPane());
            // The new layout reaches the manager before any callback runs, so handlers see it
            // already in place, whereas AvalonDock's serializer fixes up the contents first and
            // sets Manager.Layout afterwards.
            Manager.Layout = root;

            // The contents are asked for once the layout is in place; a model no one claims is dropped.
            foreach (var model in root.Descendents().OfType<LayoutContent>().ToList())
            {
                var args = new LayoutSerializationCallbackEventArgs(model, null);
                LayoutSerializationCallback?.Invoke(this, args);
                if (args.Cancel || model.Content == null)
                    model.Close();
            }
            Manager.RefreshLayout();
        }

        private static ILayoutElement ReadElement(XElement e)
        {
            string name = e.Name.LocalName;
            if (name == "RootPanel" || name == "LayoutPanel")
            {
                var panel = new LayoutPanel
                {
                    Orientation = (string)e.Attribute("Orientation") == "Vertical" ? Orientation.Vertical : Orientation.Horizontal
                };
                foreach (var child in e.Elements())
                {
                    var element = ReadElement(child);
                    if (element != null) panel.Children.Add(element);
                }
                return panel;
            }
            if (name == "LayoutDocumentPane" || name == "LayoutAnchorablePane")
            {
                LayoutPane pane = name == "LayoutDocumentPane" ? new LayoutDocumentPane() : (LayoutPane)new LayoutAnchorablePane();
                pane.Name = (string)e.Attribute("Name");
                pane.Id = (string)e.Attribute("Id");
                pane.DockWidth = ReadLength(e.Attribute("DockWidth"));
                pane.DockHeight = ReadLength(e.Attribute("DockHeight"));
                foreach (var child in e.Elements())
                {
                    if (ReadElement(child) is LayoutContent content) pane.Children.Add(content);
                }
                return pane;
            }
            if (name == "LayoutAnchorable" || name == "LayoutDocument")
            {
                LayoutContent content = name == "LayoutAnchorable" ? new LayoutAnchorable() : (LayoutContent)new LayoutDocument();
                content.Title = (string)e.Attribute("Title");
                content.ContentId = (string)e.Attribute("ContentId");
                content.IsSelected = (string)e.Attribute("IsSelected") == "True";
                content.IsHidden = (string)e.Attribute("IsHidden") == "True";
                return content;
            }
            return null;
        }

        private static GridLength ReadLength(XAttribute attribute)
        {
            if (attribute == null) return new GridLength(1, GridUnitType.Star);
            return (GridLength)new GridLengthConverter().ConvertFromInvariantString(attribute.Value);
        }

        private static XElement ToXml(LayoutRoot root)
        {
            var element = new XElement("LayoutRoot");
            if (root?.RootPanel != null)
            {
                var panel = WriteElement(root.RootPanel);
                panel.Name = "RootPanel";
                element.Add(panel);
            }
            return element;
        }

        private static XElement WriteElement(ILayoutElement element)
        {
            switch (element)
            {
                case LayoutPanel panel:
                    return new XElement("LayoutPanel", new XAttribute("Orientation", panel.Orientation),
                        panel.Children.Select(WriteElement));
                case LayoutPane pane:
                    var paneElement = new XElement(pane is LayoutDocumentPane ? "LayoutDocumentPane" : "LayoutAnchorablePane",
                        pane.Children.Select(WriteElement));
                    if (pane.Name != null) paneElement.Add(new XAttribute("Name", pane.Name));
                    var converter = new GridLengthConverter();
                    paneElement.Add(new XAttribute("DockWidth", converter.ConvertToInvariantString(pane.DockWidth)));
                    paneElement.Add(new XAttribute("DockHeight", converter.ConvertToInvariantString(pane.DockHeight)));
                    return paneElement;
                case LayoutContent content:
                    var contentElement = new XElement(content is LayoutDocument ? "LayoutDocument" : "LayoutAnchorable");
                    if (content.Title != null) contentElement.Add(new XAttribute("Title", content.Title));
                    if (content.ContentId != null) contentElement.Add(new XAttribute("ContentId", content.ContentId));
                    if (content.IsSelected) contentElement.Add(new XAttribute("IsSelected", "True"));
                    if (content.IsHidden) contentElement.Add(new XAttribute("IsHidden", "True"));
                    return contentElement;
            }
            return new XElement("Unknown");
        }
    }
}
