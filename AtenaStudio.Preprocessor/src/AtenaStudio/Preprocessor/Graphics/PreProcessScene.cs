/*
 * Drives the pre-processing viewport, whose viewport settings are built from user preferences with
 * a Top projection for 2D projects and IsoSW otherwise. It pairs a RenderingManager and a
 * PreCamera with a PostProcessScene, whose post-process object it exposes as its own. Draw clears
 * the buffers, refreshes the bounding box, viewport, font and projection as needed, sets the
 * matrices, then draws the model before and after the post scene, and finally a trial or demo
 * overlay. The light position follows arcball rotation only while there is no post-process object.
 * The scene saves its Id, camera and settings to a Scene XML element and reloads them from the
 * project file by Id.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor;
using AtenaStudio.Graphics;
using AtenaStudio.Utils;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Settings;
using OpenTK.Graphics.OpenGL;
using GL = OpenTK.Graphics.OpenGL.GL;
using AtenaStudio.Preprocessor.Messaging;
using Timer = System.Windows.Forms.Timer;
using System.Windows.Forms;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Helpers;
using OpenTK;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio;
using System.Windows;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Common;
using System.IO;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Commands;
using static OpenTK.Graphics.ES10.All;
using System.Reflection.Emit;
using System.Windows.Media.TextFormatting;
using System.Drawing;
using CALMENO.GeometryLibrary;


namespace AtenaStudio.Preprocessor.Graphics
{
        public class PreProcessScene : Scene
        {
            /// <summary>
            /// Cursor held open between StartWaiting and EndWaiting; the two calls are meant to be
            /// paired.
            /// </summary>
            private WaitCursor _waitCursor = null;

            public PreProcessScene(ModelViewControl control, PostProcessScene postScene)
                : base(control.Handle)
            {
                PostScene = postScene;

                Settings = new ViewportSettings(UserPreferences.Instance.ViewportSettings);
                if (PreProject.Instance.SpaceType == SpaceType.Atena2D)
                    Settings.Projection = CcPredefinedProjection.Top;
                else
                    Settings.Projection = CcPredefinedProjection.IsoSW;

                RenderingObject = new RenderingManager(this);

                Camera = new PreCamera(arcBall, RenderingObject);
                // A camera reset also recomputes the light position, in the same way as a rotation
                // does.
                Camera.ResetCameraWasDone += OnArcBallRotationMatrixChanged;
                // Unrotated light position from preferences; OnArcBallRotationMatrixChanged
                // derives Settings.LightPosition from it.
                lightPosition = UserPreferences.Instance.ViewportSettings.LightPosition;

                // When the post scene loads its initial state, it takes this scene's LightsOn
                // setting.
                PostScene.NeedsToLoadInitialState += PostScene_NeedsToLoadInitialState;

                ParentControl = control;
                // Default Id of 0; it is written by Serialize and matched by
                // LoadPreSceneFromProjectFile.
                Id = 0;

                IsActive = true;
            }

            public ModelViewControl ParentControl { get; private set; }
            public int Id { get; set; }
            public PreCamera Camera { get; private set; }
            public ViewportSettings Settings { get; private set; }
            public PostProcessScene PostScene { get; private set; }
            public RenderingManager RenderingObject { get; private set; }
            /// <summary>
            /// Stored in PostScene; this property only forwards to it.
            /// </summary>
            public RennoVex.PostProcess PostProcessObject
            {
                get { return PostScene.PostProcessObject; }
                set
                {
                    PostScene.PostProcessObject = value;
                }
            }

            public bool CanDrawPostScene { get { return PostProcessObject != null; } }

            private void PostScene_NeedsToLoadInitialState(object sender, EventArgs e)
            {
                PostProcessObject.LightsOn = Settings.LightsOn;
            }

            protected override void OnArcBallRotationMatrixChanged()
            {
                // While a post-process object exists, rotation leaves Settings.LightPosition
                // unchanged.
                if (CanDrawPostScene)
                    return;

                Vector4 lightPos;
                // Rotates the base light by the arcball rotation; with an identity rotation,
                // Settings.LightPosition equals lightPosition.
                TransformVector(lightPosition, arcBall.GetRotationMatrixInArray(), out lightPos);
                Settings.LightPosition = lightPos;
            }
            public override void InvokeRedraw(bool forceToRedraw = true, bool dontShowWaitCursor = false)
            {
                // A global flag suppresses every redraw, including forced ones.
                if (!AtenaStudio.Preprocessor.Settings.ActiveState.CanRedrawViewports)
                    return;

                WaitCursor waitCursor = null;
                try
                {
                    if (!dontShowWaitCursor)
                        waitCursor = new WaitCursor();

                    // Marks the post-process object as forced to redraw; FastRedraw passes false
                    // here.
                    if (CanDrawPostScene && forceToRedraw)
                        PostProcessObject.IsForcedToRedraw = true;
                    OnRedrawNeeded();
                }
                finally
                {
                    // The finally block removes the wait cursor even if the redraw throws.
                    if (waitCursor != null)
                        waitCursor.Dispose();
                }
            }
            public void StartWaiting()
            {
                _waitCursor = new WaitCursor();
            }
            public void EndWaiting()
            {
                if (_waitCursor != null)
                {
                    _waitCursor.Dispose();
                    _waitCursor = null;
                }
            }
            #region Drawing

            public override void Draw()
            {
                // Nothing is drawn while a project is being deserialized or imported.
                if (AtenaStudio.Preprocessor.Settings.ActiveState.Deserializing || AtenaStudio.Preprocessor.Settings.ActiveState.Importing)
                    return;

                // The colour buffer is cleared only in Render mode or with frustum-culling
                // selection; otherwise only depth is cleared and the earlier colour content stays.
                if (RenderingObject.Mode == RenderingMode.Render ||
                    SelectionManager.Instance.SelectionMethod == SelectionMethod.FrustumCulling ||
                    SelectionManager.Instance.SelectionMethod == SelectionMethod.FrustumCulling)
                {
                    GL.ClearColor(Settings.BackgroundColor4);
                    GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
                }
                else
                {
                    GL.Clear(ClearBufferMask.DepthBufferBit);
                }

                // The bounding box is recomputed lazily before the camera uses it.
                if (DataCenter.Instance.NeedToUpdateBoundingBox)
                    DataCenter.Instance.UpdateBoundingBox();

                Camera.SetupViewport();

                // The font depends on Camera.Viewport, so it is set up after SetupViewport, and
                // the flag is cleared so that this runs once per request.
                if (Settings.NeedToUpdateFont)
                {
                    Settings.SetupFont(Camera.Viewport);
                    RenderingObject.SetupLegendRectangle();
                    Settings.NeedToUpdateFont = false;
                }

                // A predefined projection is applied once when requested, before the matrices are
                // built from it.
                if (Settings.NeedToSetArcBallProjection)
                {
                    arcBall.SetPredefinedProjection(Settings.Projection);
                    Settings.NeedToSetArcBallProjection = false;
                }

                Camera.SetupMatrices();

                if (RenderingObject.Mode != RenderingMode.SelectPost)
                {
                    RenderingObject.DrawModel_BeforePostModel();
                }

                // The post model is drawn between the before and after model passes; in 3D the
                // light position is negated during PostScene.Draw and restored afterwards.
                if (Settings.ShowFEOrT3dModel && Settings.CanShowFEOrT3dModel)
                {

                    if (ProjectSettings.Instance.SpaceType != SpaceType.Atena2D)
                    {
                        GL.Light(LightName.Light0, LightParameter.Position, -Settings.LightPosition);
                    }

                    PostScene.Draw();

                    if (ProjectSettings.Instance.SpaceType != SpaceType.Atena2D)
                    {
                        GL.Light(LightName.Light0, LightParameter.Position, Settings.LightPosition);
                    }
                }

                if (RenderingObject.Mode != RenderingMode.SelectPost)
                {
                    RenderingObject.DrawModel_AfterPostModel();
                }

                int textureWidth, textureHeight;

                if (ActiveState.AtenaMode == AtenaMode.Trial)
                {
                    // Textures are loaded lazily; a handle of 0 or less means not loaded, so a
                    // failed load is retried on the next Draw.
                    if (trialTextureHandler <= 0)
                        trialTextureHandler = loadTexture("pack://application:,,,/Resources/trialVersion.png", true, 1.0, out textureWidth, out textureHeight);
                    if (trialInversionTextureHandler <= 0)
                        trialInversionTextureHandler = loadTexture("pack://application:,,,/Resources/trialVersionInversion.png", true, 1.0, out textureHeight, out textureWidth);

                    // Only the normal texture is drawn here, stretched to the control's size; the
                    // inversion texture is only loaded.
                    if (trialTextureHandler > 0)
                        drawTrialOrDemoTexture(trialTextureHandler, ParentControl.Width, ParentControl.Height);
                }
                else if (ActiveState.AtenaMode == AtenaMode.Demo)
                {
                    if (demoTextureHandler <= 0)
                        demoTextureHandler = loadTexture("pack://application:,,,/Resources/demoMode.png", true, 1.0, out textureWidth, out textureHeight);
                    if (demoInversionTextureHandler <= 0)
                        demoInversionTextureHandler = loadTexture("pack://application:,,,/Resources/demoModeInversion.png", true, 1.0, out textureHeight, out textureWidth);

                    if (demoTextureHandler > 0)
                        drawTrialOrDemoTexture(demoTextureHandler, ParentControl.Width, ParentControl.Height);
                }
            }
            #endregion

            public void FastRedraw()
            {
                // Redraws without forcing the post object and without a wait cursor.
                InvokeRedraw(false, true);
            }

            public void Serialize(XmlWriter writer)
            {
                // Writes a Scene element with its Id attribute, followed by the camera and
                // settings content.
                writer.WriteStartElement("Scene");
                writer.WriteAttributeString("Id", Id.ToString());

                Camera.Serialize(writer);
                Settings.Serialize(writer);
                writer.WriteEndElement();
            }

            public void DeserializeFrom(XElement sceneElement)
            {
                if (sceneElement == null)
                    return;

                try
                {
                    XAttribute attribute = null;

                    attribute = sceneElement.Attribute("Id");
                    // A missing Id attribute keeps the current Id.
                    if (attribute != null) Id = (int)attribute;

                    Camera.DeserializeFrom(sceneElement);
                    Settings.DeserializeFrom(sceneElement);

                    // Redraws the loaded view without forcing the post-process object.
                    InvokeRedraw(false, false);
                }
                catch (XmlException)
                {
                    MessageCenter.Instance.ErrorMessage("XML Exception while loading project file",
                        "Project file has invalid format." + Environment.NewLine + "Model view window was not loaded properly.", true);
                }
                catch (Exception)
                {
                    MessageCenter.Instance.ErrorMessage("Exception while loading project file",
                        "Project file has invalid format." + Environment.NewLine + "Model view window was not loaded properly.", true);
                }
            }
            public void LoadPreSceneFromProjectFile(int sceneId)
            {
                // Does nothing if there is no saved project file or no Scenes element.
                if (!File.Exists(AtenaStudio.Preprocessor.Settings.PreProject.Instance.ProjectFilePath))
                    return;

                XDocument doc = XDocument.Load(AtenaStudio.Preprocessor.Settings.PreProject.Instance.ProjectFilePath);
                XElement scenes = doc.Element("Project").Element("Scenes");
                if (scenes == null)
                    return;

                // Loads the first Scene element whose Id matches and ignores the rest.
                foreach (XElement element in scenes.Elements("Scene"))
                {
                    XAttribute idAttr = element.Attribute("Id");
                    if (idAttr != null && (int)idAttr == sceneId)
                    {
                        DeserializeFrom(element);
                        return;
                    }
                }
            }
            public override void Dispose()
            {
                // Disposes the rendering manager and the post scene before the base scene.
                RenderingObject.Dispose();
                PostScene.Dispose();
                base.Dispose();
            }
        }
    
}
