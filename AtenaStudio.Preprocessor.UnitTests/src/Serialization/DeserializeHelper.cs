/*
 * Test helpers that round-trip the singleton DataCenter, ProjectSettings and UserPreferences
 * through XML in memory and check what comes back. Each round trip writes the current state with
 * an XmlWriter into a StringBuilder, clears or resets the target, parses the text with XDocument
 * and deserializes it again. The helpers share global state through ActiveState (its Log and the
 * Importing and Deserializing flags) and through the singletons. Each call therefore depends on,
 * and changes, state that every other caller sees.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
  public static class DeserializeHelper
  {
    /// <summary>
    /// Runs full topology validation under a new GeometryControl log installed as ActiveState.Log.
    /// It reports the result through MessageCenter, closes the log event, and fails the test if the
    /// log counted any error.
    /// </summary>
    public static void CheckGeometryTopology()
    {
      Log log = LoggingCenter.Instance.CreateLog(LogType.GeometryControl);
      ActiveState.Log = log;

      string eventHeader = "Start validating geometry topology...";      
      log.StartEvent(eventHeader);

      TopologyValidator.CheckCompleteGeometryValidity(false);

      string resultMessage = log.GetResultMessage("Validating geometry");
      MessageType messageType = log.ResultMessageType;
      MessageCenter.Instance.EndEventMessage(resultMessage, null, false, 1, log, messageType);

      log.EndEvent(resultMessage, null, 1, messageType);
      Assert.AreEqual(log.ErrorsCount, 0);
    }

    /// <summary>
    /// Topology is validated both before and after the round trip. A failure in the second check
    /// therefore points at serialization rather than at the starting geometry.
    /// </summary>
    public static void SerializeDeserialize(bool createDefaultLayer = false)
    {
      DeserializeHelper.CheckGeometryTopology();

      // Both flags are cleared for the write and set to true only around the Deserialize call
      // below.
      ActiveState.Importing = false;
      ActiveState.Deserializing = false;

      //serialize data center:
      StringBuilder sb = new StringBuilder();
      XmlWriter xmlWriter = XmlWriter.Create(sb);
      xmlWriter.WriteStartDocument();
      DataCenter.Instance.Serialize(xmlWriter);
      xmlWriter.WriteEndDocument();
      // Flush pushes the writer's buffered output into sb. Without it, sb.ToString() could return
      // truncated XML.
      xmlWriter.Flush();

      //check object counts:
      int PointsCount = DataCenter.Instance.GmPoints.Count;
      // Counts are taken after writing but before clearing, so the asserts below compare the
      // rebuilt collections with the originals.
      int CurvesCount = DataCenter.Instance.GmCurves.Count;
      int SurfacesCount = DataCenter.Instance.GmSurfaces.Count;
      int SolidsCount = DataCenter.Instance.GmSolids.Count;
      int InterfacesCount = DataCenter.Instance.GmInterfaces2d.Count;
      int Interfaces3dCount = DataCenter.Instance.GmInterfaces3d.Count;

      //change some settings in order to check deserialization of them.
      UserPreferences.Instance.SetDefault(false);
      // Settings are reset so that any non-default values seen after the reload can only come from
      // what Deserialize reads back, not from state left in memory.
      ProjectSettings.Instance.SetDefault(false);

      //clear data center and deserialize:
      DataCenter.Instance.Clear(createDefaultLayer);

      // The root element is passed straight to Deserialize, so whatever top element
      // DataCenter.Serialize wrote is treated as the data element.
      XDocument xmlDoc = XDocument.Parse(sb.ToString());

      ActiveState.Importing = true;
      ActiveState.Deserializing = true;
      DataCenter.Instance.Deserialize(xmlDoc.Root, null);
      // Finalization runs after Deserialize and while both flags are still true.
      DataCenter.Instance.FinalizeImportingOrDeserializing();

      Assert.AreEqual(DataCenter.Instance.GmPoints.Count, PointsCount);
      Assert.AreEqual(DataCenter.Instance.GmCurves.Count, CurvesCount);
      Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, SurfacesCount);
      Assert.AreEqual(DataCenter.Instance.GmSolids.Count, SolidsCount);
      Assert.AreEqual(DataCenter.Instance.GmInterfaces2d.Count, InterfacesCount);
      Assert.AreEqual(DataCenter.Instance.GmInterfaces3d.Count, Interfaces3dCount);

      ActiveState.Log = null;

      DeserializeHelper.CheckGeometryTopology();

      ActiveState.Deserializing = false;
    }

    /// <summary>
    /// Loads XML whose top element must be named Data, then serializes, clears and reloads it,
    /// checking topology after each load. Unlike SerializeDeserialize, it compares no object
    /// counts.
    /// </summary>
    public static void DeserializeSerializeDeserialize(StringBuilder xmlText)
    {
      DataCenter.Instance.Clear();

      XDocument xmlDoc = XDocument.Parse(xmlText.ToString());

      ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.ProjectDeserializing);
      ActiveState.Deserializing = true;
      // Element("Data") looks up the top-level element by name and yields null if the input root
      // has another name.
      DataCenter.Instance.Deserialize(xmlDoc.Element("Data"), null);
      DataCenter.Instance.FinalizeImportingOrDeserializing();
      DeserializeHelper.CheckGeometryTopology();

      //serialize data center:
      StringBuilder sb = new StringBuilder();
      XmlWriter xmlWriter = XmlWriter.Create(sb);
      xmlWriter.WriteStartDocument();
      DataCenter.Instance.Serialize(xmlWriter);
      xmlWriter.WriteEndDocument();
      xmlWriter.Flush();

      DataCenter.Instance.Clear();

      xmlDoc = XDocument.Parse(sb.ToString());

      ActiveState.Deserializing = true;
      DataCenter.Instance.Deserialize(xmlDoc.Root, null);
      DataCenter.Instance.FinalizeImportingOrDeserializing();

      ActiveState.Log = null;
      DeserializeHelper.CheckGeometryTopology();
      ActiveState.Deserializing = false;
    }

    /// <summary>
    /// Round-trips project settings and data under a Project wrapper. If the input has no Project
    /// root, both loads are skipped and the cleared DataCenter is what gets written. Nothing is
    /// asserted here, so only exceptions surface as failures.
    /// </summary>
    public static void ProjectSettingsDSDeserialize(StringBuilder xmlText)
    {
      DataCenter.Instance.Clear();

      XDocument xmlDoc = XDocument.Parse(xmlText.ToString());

      ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.ProjectDeserializing);
      ActiveState.Deserializing = true;

      //deserialize project data and settings:
      XElement projectElm = xmlDoc.Element("Project");
      if (projectElm != null)
      {
        ProjectSettings.Instance.DeserializeFrom(projectElm);
        DataCenter.Instance.Deserialize(projectElm.Element("Data"), null);
      }

      //serialize project data and settings:
      StringBuilder sb = new StringBuilder();
      XmlWriter xmlWriter = XmlWriter.Create(sb);
      xmlWriter.WriteStartDocument();
      // The Project wrapper is written by hand, with settings before data. This matches the
      // reader, which looks for Project and then its Data child.
      xmlWriter.WriteStartElement("Project");
      ProjectSettings.Instance.Serialize(xmlWriter);
      DataCenter.Instance.Serialize(xmlWriter);
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndDocument();
      xmlWriter.Flush();

      // This new log is not stored in ActiveState.Log, so the log created earlier stays active for
      // the second load.
      LoggingCenter.Instance.CreateLog(LogType.ProjectDeserializing);
      ActiveState.Deserializing = true;
      // PreProject and DataCenter are reset so that values after the second load come from the
      // reserialized text.
      PreProject.Instance.SetDefault();
      DataCenter.Instance.Clear();

      xmlDoc = XDocument.Parse(sb.ToString());
      projectElm = xmlDoc.Element("Project");
      if (projectElm != null)
      {
        ProjectSettings.Instance.DeserializeFrom(projectElm);
        DataCenter.Instance.Deserialize(projectElm.Element("Data"), null);
      }

      ActiveState.Deserializing = false;

      ActiveState.Log = null;
    }

    /// <summary>
    /// Same read, write and reread pattern for UserPreferences alone under a UserPreferences root.
    /// DataCenter is not touched.
    /// </summary>
    public static void UserPreferencesDSDeserialize(StringBuilder xmlText)
    {
      XDocument xmlDoc = XDocument.Parse(xmlText.ToString());

      ActiveState.Deserializing = true;

      //deserialize user preferences:
      XElement userPreferenceElm = xmlDoc.Element("UserPreferences");
      if (userPreferenceElm != null)
      {
        UserPreferences.Instance.DeserializeFrom(userPreferenceElm);
      }

      //serialize user preferences:
      StringBuilder sb = new StringBuilder();
      XmlWriter xmlWriter = XmlWriter.Create(sb);
      xmlWriter.WriteStartDocument();
      xmlWriter.WriteStartElement("UserPreferences");
      UserPreferences.Instance.Serialize(xmlWriter);
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndDocument();
      xmlWriter.Flush();

      // Resetting to defaults between writing and rereading means the final preferences reflect
      // the serialized text.
      UserPreferences.Instance.SetDefault(false);

      xmlDoc = XDocument.Parse(sb.ToString());
      userPreferenceElm = xmlDoc.Element("UserPreferences");
      if (userPreferenceElm != null)
      {
        UserPreferences.Instance.DeserializeFrom(userPreferenceElm);
      }

      ActiveState.Deserializing = false;
      ActiveState.Log = null;
    }

    /// <summary>
    /// Fails the test if any object in the six geometry collections is not IsValid or has a null
    /// RBO. Each filter is lazy and runs when Count() is called, so the collections are checked in
    /// order and the first failing kind stops the check.
    /// </summary>
    public static void CheckGeometryValidity()
    {
      IEnumerable<GmPoint> gmPointsInvalid = DataCenter.Instance.GmPoints.Where(p => !p.IsValid || p.RBO == null);
      IEnumerable<GmCurve> gmCurvesInvalid = DataCenter.Instance.GmCurves.Where(p => !p.IsValid || p.RBO == null);
      IEnumerable<GmSurface> gmSurfacesInvalid = DataCenter.Instance.GmSurfaces.Where(p => !p.IsValid || p.RBO == null);
      IEnumerable<GmSolid> gmSolidsInvalid = DataCenter.Instance.GmSolids.Where(p => !p.IsValid || p.RBO == null);
      IEnumerable<GmInterface2d> gmInterfaces2dInvalid = DataCenter.Instance.GmInterfaces2d.Where(p => !p.IsValid || p.RBO == null);
      IEnumerable<GmInterface3d> gmInterfaces3dInvalid = DataCenter.Instance.GmInterfaces3d.Where(p => !p.IsValid || p.RBO == null);

      Assert.AreEqual(gmPointsInvalid.Count(), 0);
      Assert.AreEqual(gmCurvesInvalid.Count(), 0);
      Assert.AreEqual(gmSurfacesInvalid.Count(), 0);
      Assert.AreEqual(gmSolidsInvalid.Count(), 0);
      Assert.AreEqual(gmInterfaces2dInvalid.Count(), 0);
      Assert.AreEqual(gmInterfaces3dInvalid.Count(), 0);
    }
  }
}
