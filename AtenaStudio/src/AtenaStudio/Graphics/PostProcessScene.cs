/*
 * Hosts the post-processing view of one OpenGL control and owns a PostProcess object that is
 * created lazily on the first Draw. Draw then raises NeedsToLoadInitialState so that listeners can
 * restore saved state through DeserializeFrom, paints an optional background image and hands the
 * frame to RenderScene. Serialize writes the scene, or a saved view, as XML in a fixed element
 * order, and DeserializeFrom reads the same layout back, applying each attribute only when it is
 * present. ApplySceneView copies chosen groups of state from another scene, and
 * ProcessUnavailableDisplayedResults moves result selections between the Saved and Unavailable
 * dictionaries. Many methods return early while the PostProcess object is null, so state can only
 * be loaded or applied after the first Draw.
 */
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;
using RennoVex;
using System;
using CALMENO.GeometryLibrary;
using System.Windows.Forms;
using OpenTK;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using OpenTK.Graphics.OpenGL;
using AtenaStudio.ObjectModel;
using System.Xml;
using System.Drawing;
using System.Xml.Linq;
using AtenaStudio.ViewModel;
using AtenaStudio.Graphics.ColorScale;
using Activity = AtenaStudio.ObjectModel.Activity;

namespace AtenaStudio.Graphics
{
    /// <summary>
    /// Represents scene for post processing. 
    /// </summary>
    public class PostProcessScene : Scene, IDisposable
    {
        /// <summary>
        /// Serialize writes this into every Scene or View element. DeserializeFrom only tells a
        /// value below 1 (including a missing attribute) from a value above 0. Below 1 it reads the
        /// plane settings from GeneralProperties, above 0 from PlanesProperties.
        /// </summary>
        public const int VersionId = 1;

        /// <summary>
        /// Static, so one value is shared by every scene instance in the process rather than held
        /// per window.
        /// </summary>
        public static bool SelectionEnabled { get; set; }

        /// <summary>
        /// Static like SelectionEnabled, so one value is shared by all scenes. No member of this
        /// class reads it.
        /// </summary>
        public static bool DragEnabled { get; set; }

        /// <summary>
        /// Raised at the end of UpdatePostProcessObject, after any redraw it requests. It also
        /// fires when the object is cleared through the property, as in Draw's error path. Dispose
        /// removes its subscribers first, so disposal does not notify them.
        /// </summary>
        public event EventHandler PostProcessChanged;
        /// <summary>
        /// Raised only from Draw's catch block, after the failed object has been dropped through
        /// the PostProcessObject property. Subscribers are expected to close the hosting window.
        /// </summary>
        public event EventHandler NeedsToClose;
        /// <summary>
        /// Raised by Draw each time it creates a new PostProcess object, right after projection and
        /// activities are set up. Handlers may call DeserializeFrom here, because the object now
        /// exists.
        /// </summary>
        public event EventHandler NeedsToLoadInitialState;

        /// <summary>
        /// Backing field for PostProcessObject. Draw's creation step and ApplySceneView write it
        /// directly and so skip UpdatePostProcessObject's visible-group reset and the
        /// PostProcessChanged event. Code that assigns the property does go through those steps.
        /// </summary>
        PostProcess postProcessObject = null;

        /// <summary>
        /// The control this scene draws into. drawBackgroundTexture uses its Width and Height to
        /// build the pixel-space projection and to size the background quad.
        /// </summary>
        OpenGLControl sceneControl = null;

        /// <summary>
        /// Identity of this scene instance. Serialize writes it as the Guid attribute of a Scene
        /// element, and SetGuid or DeserializeFrom can replace it.
        /// </summary>
        Guid guid;

        /// <summary>
        /// Fixed at construction. It is passed to PostProcess.CreateNew, decides whether clearing
        /// the object requests a redraw, and makes Draw leave the modelview matrix and clear colour
        /// to the post-process object.
        /// </summary>
        bool isPreprocessorMode;

        /// <summary>
        /// Passing a null control gives the base an IntPtr.Zero handle, so the scene can still be
        /// constructed, but sceneControl then stays null.
        /// </summary>
        public PostProcessScene(OpenGLControl control, bool isPreprocessorMode)
            : base(control?.Handle ?? IntPtr.Zero)
        {
            // Each new scene gets a fresh identity. A loaded Scene element or SetGuid can replace
            // it later.
            this.guid = Guid.NewGuid();

            this.sceneControl = control;
            this.isPreprocessorMode = isPreprocessorMode;

            // The four Saved dictionaries hold, per result type, whether it is shown and which
            // location, data type and item index were chosen. Serialize writes them,
            // DeserializeFrom and ApplySceneView refill them.
            this.SavedShowData = new Dictionary<ResultType, bool>();
            this.SavedDataLocation = new Dictionary<ResultType, DataLocation>();
            this.SavedDataType = new Dictionary<ResultType, string>();
            this.SavedDataItemIndex = new Dictionary<ResultType, int>();

            // The Unavailable dictionaries keep a selection that
            // ProcessUnavailableDisplayedResults set aside because its data could not be found. It
            // restores that selection once the data becomes available again.
            this.UnavailableDataLocation = new Dictionary<ResultType, DataLocation>();
            this.UnavailableDataType = new Dictionary<ResultType, string>();
            this.UnavailableDataItemIndex = new Dictionary<ResultType, int>();

            // Every ResultType gets an entry up front, so the indexers used in Serialize and in
            // the result loops never miss a key.
            foreach (var type in AtenaStudio.Utils.HelperFunctions.GetValuesOfEnum<ResultType>())
            {
                this.SavedShowData[type] = false;
                // new DataLocation() is the enum's zero value, the same value that
                // default(DataLocation) and the literal 0 give elsewhere in this class.
                this.SavedDataLocation[type] = new DataLocation();
                this.SavedDataType[type] = null;
                // The item index -1 means "no item selected". A null data type means no result
                // chosen.
                this.SavedDataItemIndex[type] = -1;

                this.UnavailableDataLocation[type] = new DataLocation();
                this.UnavailableDataType[type] = null;
                this.UnavailableDataItemIndex[type] = -1;
            }

            // The X axis of the arcball is inverted in this scene.
            this.arcBall.XAxisIsInverted = true;
            // The trackball overlay of the base scene is not drawn in this scene.
            this.DrawTrackBall = false;
            // The light sits on the view axis. OnArcBallRotationMatrixChanged rotates it with the
            // model, and W = 0 makes it a directional light.
            this.lightPosition = new Vector4(0.0f, 0.0f, -10.0f, 0.0f);
            // Redraws default to happening after each iteration, and forced redraws start enabled.
            this.RedrawMode = StructureWindowRedrawMode.AfterIteration;
            this.IsEnabledForceRedraw = true;

            // These assignments go to the fields, not the properties, so they do not raise the
            // rebuild flag. NeedToUpdateBackgroundTextureHandler is already true from its
            // initializer.
            this.showBackgroundTexture = false;
            this.backgroundTexturePath = null;
            this.backgroundTextureTransparency = 0.0;
        }

        /// <summary>
        /// Only the parts named by groups are copied. The result dictionaries are assigned only
        /// when groups include Results, and the control, preprocessor flag and guid are not copied.
        /// </summary>
        public PostProcessScene(PostProcessScene scene, SceneViewGroups groups)
            : base(scene.WindowHandle)
        {
            // The new scene has no object yet, so ApplySceneView takes its CreateCopy branch.
            // invokeRedraw is false, so constructing the copy requests no redraw.
            this.ApplySceneView(scene, false, groups);
        }

        /// <summary>
        /// Reading returns the field as is. Writing goes through the change check and
        /// UpdatePostProcessObject, unlike the direct field writes in Draw and ApplySceneView.
        /// </summary>
        public PostProcess PostProcessObject
        {
            get { return postProcessObject; }

            set
            {
                // Assigning the same instance again does nothing, so no redraw or change event
                // occurs.
                if (postProcessObject != value)
                {
                    // The field is stored before UpdatePostProcessObject runs, because that method
                    // reads the property to reset visible groups and pick an activity.
                    postProcessObject = value;

                    // In preprocessor mode a redraw is requested only when a non-null object is
                    // assigned. Clearing it just raises PostProcessChanged.
                    if (this.isPreprocessorMode)
                    {
                        this.UpdatePostProcessObject(postProcessObject != null);
                    }
                    else
                    {
                        // Outside preprocessor mode a redraw is requested on every change,
                        // including when null is assigned. InvokeRedraw may still drop it while
                        // forced redraws are disabled.
                        this.UpdatePostProcessObject();
                    }
                }
            }
        }

        /// <summary>
        /// UpdatePostProcessObject fills this with the project's first activity when it is null.
        /// Serialize stores it as an index into the project's activity list, not as the object
        /// itself.
        /// </summary>
        public Activity CurrentActivity { get; set; }

        /// <summary>
        /// Only ApplySceneView's Selections group copies this. Serialize does not write it.
        /// </summary>
        public Selection CurrentSelection { get; set; }

        /// <summary>
        /// Copied together with CurrentSelection and the two selection flags under the Selections
        /// group, and not serialized.
        /// </summary>
        public RennoVex.SelectionMode SelectionMode { get; set; }

        /// <summary>
        /// True marks a result type as displayed. ApplySceneView rebuilds legends only for true
        /// entries, and Serialize writes it as each data element's Show attribute.
        /// </summary>
        public Dictionary<ResultType, bool> SavedShowData { get; private set; }

        /// <summary>
        /// The data location chosen per result type. Serialize writes it as the enum name, and the
        /// loader parses that name case-insensitively.
        /// </summary>
        public Dictionary<ResultType, DataLocation> SavedDataLocation { get; private set; }

        /// <summary>
        /// The chosen data type name per result type. null means no result is chosen. It feeds
        /// PostProcess.getRequestId and the legend string builders.
        /// </summary>
        public Dictionary<ResultType, string> SavedDataType { get; private set; }

        /// <summary>
        /// The item index within the chosen data, with -1 for none. Only the Scalar and Evolution
        /// entries are written to and read from XML.
        /// </summary>
        public Dictionary<ResultType, int> SavedDataItemIndex { get; private set; }

        /// <summary>
        /// Location of a selection that was set aside because its data was unavailable. It is reset
        /// to default(DataLocation) when the selection is restored.
        /// </summary>
        public Dictionary<ResultType, DataLocation> UnavailableDataLocation { get; private set; }

        /// <summary>
        /// Data type of a set-aside selection. It is null when nothing is set aside.
        /// </summary>
        public Dictionary<ResultType, string> UnavailableDataType { get; private set; }

        /// <summary>
        /// Item index of a set-aside selection. -1 both means nothing is set aside and blocks
        /// restoring in ProcessUnavailableDisplayedResults.
        /// </summary>
        public Dictionary<ResultType, int> UnavailableDataItemIndex { get; private set; }

        /// <summary>
        /// Copied under the Selections group of ApplySceneView. No member of this class reads it.
        /// </summary>
        public bool AddToSelectionFlag { get; set; }

        /// <summary>
        /// Copied together with AddToSelectionFlag, and likewise not read by this class.
        /// </summary>
        public bool RemoveFromSelectionFlag { get; set; }

        /// <summary>
        /// Starts true so that the first Draw with ShowBackgroundTexture on loads the image. Draw
        /// clears it after each load attempt.
        /// </summary>
        public bool NeedToUpdateBackgroundTextureHandler { get; set; } = true;

        /// <summary>
        /// When false, InvokeRedraw ignores calls with forceToRedraw true but still performs
        /// non-forced ones, such as the second redraw in ZoomToFit.
        /// </summary>
        public bool IsEnabledForceRedraw { get; set; }

        /// <summary>
        /// Copied under the General group and written to GeneralProperties. The loader keeps the
        /// current value when the stored name is not a valid mode.
        /// </summary>
        public StructureWindowRedrawMode RedrawMode { get; set; }

        /// <summary>
        /// This is true after a render that did not complete fully.
        /// </summary>
        public bool ForcedRedrawPending { get; private set; }

        /// <summary>
        /// Backing field. The constructor sets it directly, and the property setter raises the
        /// texture-rebuild flag.
        /// </summary>
        private bool showBackgroundTexture;

        /// <summary>
        /// Draw checks this before anything else in the background path. When it is false, no
        /// texture is loaded or drawn, even if a path is set.
        /// </summary>
        public bool ShowBackgroundTexture {

            get
            {
                return showBackgroundTexture;
            }

            set
            {
                // Assigning the current value again leaves the rebuild flag untouched, so the
                // texture is not reloaded.
                if (showBackgroundTexture != value)
                {
                    showBackgroundTexture = value;
                    // Any change to visibility, path or transparency marks the GL texture for a
                    // rebuild on the next draw.
                    this.NeedToUpdateBackgroundTextureHandler = true;
                }
            }
        }

        /// <summary>
        /// Backing field for the image path. null means no image. Serialize then writes no
        /// attribute.
        /// </summary>
        private string backgroundTexturePath;

        public string BackgroundTexturePath
        {

            get
            {
                return backgroundTexturePath;
            }

            set
            {
                // String inequality compares the text, so assigning an equal path from another
                // string instance does not trigger a reload.
                if (backgroundTexturePath != value)
                {
                    backgroundTexturePath = value;
                    this.NeedToUpdateBackgroundTextureHandler = true;
                }
            }
        }

        /// <summary>
        /// Backing field. It is read only by drawBackgroundTexture when sizing the quad.
        /// </summary>
        private bool keepAspectRatioOfBackgroundTexture;

        public bool KeepAspectRatioOfBackgroundTexture
        {
            get
            {
                return keepAspectRatioOfBackgroundTexture;
            }

            set
            {
                // The aspect-ratio flag only affects the quad size computed each frame, so it does
                // not request a texture reload.
                if(keepAspectRatioOfBackgroundTexture != value)
                {
                    keepAspectRatioOfBackgroundTexture = value;
                }
            }
        }

        /// <summary>
        /// Backing field. Draw shows the background only while this is below 1, and loadTexture
        /// receives it when the image is loaded.
        /// </summary>
        private double backgroundTextureTransparency;

        public double BackgroundTextureTransparency
        {

            get
            {
                return backgroundTextureTransparency;
            }

            set
            {
                // The comparison is exact, so any change to the double, however small, causes a
                // reload on the next Draw.
                if (backgroundTextureTransparency != value)
                {
                    backgroundTextureTransparency = value;
                    this.NeedToUpdateBackgroundTextureHandler = true;
                }
            }
        }

        /// <summary>
        /// 0 means no background texture has been loaded. Draw only treats positive values as valid
        /// handles.
        /// </summary>
        protected int backgroundTextureHandler = 0;

        /// <summary>
        /// Pixel size reported by loadTexture through its out parameters. It stays 0 until the
        /// first load, and drawBackgroundTexture then stretches the image instead of keeping its
        /// aspect ratio.
        /// </summary>
        protected int backgroundTextureWidth = 0;

        /// <summary>
        /// Height counterpart of backgroundTextureWidth. Both must be positive for aspect-ratio
        /// fitting to apply.
        /// </summary>
        protected int backgroundTextureHeight = 0;

        /// <summary>
        /// Overrides the base hook for arcball rotation changes. Without a post-process object
        /// nothing is sent, so the object only receives the light position on a rotation change
        /// after it exists.
        /// </summary>
        protected override void OnArcBallRotationMatrixChanged()
        {
            if(postProcessObject != null)
            {
                // Receives the rotated light from TransformVector. Only its X, Y and Z are
                // forwarded.
                Vector4 outputVector;
                // The light position is rotated by the current arcball rotation before it is
                // handed to the post-process object. This keeps the lighting fixed relative to the
                // viewer.
                TransformVector(this.lightPosition, this.arcBall.GetRotationMatrixInArray(), out outputVector);

                // W is not passed on. The post-process object only receives the rotated direction.
                postProcessObject.SetLightPosition(outputVector.X, outputVector.Y, outputVector.Z);
            }
        }

        /// <summary>
        /// Each group is copied only when its flag is set in groups, and the steps run in a fixed
        /// order. State is copied first, then the post-process object, then the activity and
        /// legends that act on that object.
        /// </summary>
        public void ApplySceneView(PostProcessScene scene, bool invokeRedraw, SceneViewGroups groups)
        {
            if (groups.HasFlag(SceneViewGroups.Camera))
            {
                // All four components are taken from the source, including W. A directional light
                // with W = 0 therefore stays directional.
                this.lightPosition.X = scene.LightPosition.X;
                this.lightPosition.Y = scene.LightPosition.Y;
                this.lightPosition.Z = scene.LightPosition.Z;
                this.lightPosition.W = scene.LightPosition.W;

                // The arcball state is taken from the source scene's arcball, so this scene's
                // rotation matches the source after the copy.
                this.arcBall.UpdateArcball(scene.ArcBall);
            }

            if (groups.HasFlag(SceneViewGroups.Selections))
            {
                // The selection and its three companion settings are assigned together so that the
                // mode and add/remove flags match the selection they belong to.
                this.CurrentSelection = scene.CurrentSelection;
                this.SelectionMode = scene.SelectionMode;
                this.AddToSelectionFlag = scene.AddToSelectionFlag;
                this.RemoveFromSelectionFlag = scene.RemoveFromSelectionFlag;
            }

            if (groups.HasFlag(SceneViewGroups.Results))
            {
                // The dictionaries are copied, not shared, so a later change in either scene does
                // not affect the other.
                this.SavedShowData = new Dictionary<ResultType, bool>(scene.SavedShowData);
                // The same copy is made for the location, type and item-index dictionaries. The
                // Unavailable dictionaries are not copied.
                this.SavedDataLocation = new Dictionary<ResultType, DataLocation>(scene.SavedDataLocation);
                this.SavedDataType = new Dictionary<ResultType, string>(scene.SavedDataType);
                this.SavedDataItemIndex = new Dictionary<ResultType, int>(scene.SavedDataItemIndex);
            }

            if (groups.HasFlag(SceneViewGroups.General))
            {
                // ForcedRedrawPending is copied together with the mode, so a scene copied from one
                // that had an unfinished render also reports a pending redraw.
                this.RedrawMode = scene.RedrawMode;
                this.ForcedRedrawPending = scene.ForcedRedrawPending;
            }

            // Without an object of its own, a scene gets a copy restricted to the chosen groups.
            // Otherwise only those groups of the existing one are updated. A source without a
            // result model has no object, and so nothing to copy.
            if(postProcessObject == null)
            {
                // CreateCopy receives groups, so only the chosen parts of the source object are
                // carried into the new one.
                if (scene.PostProcessObject != null)
                    postProcessObject = PostProcess.CreateCopy(scene.PostProcessObject, groups);
            }
            else if (scene.PostProcessObject != null)
            {
                // The existing object is updated in place, so references to it held elsewhere stay
                // valid.
                postProcessObject.UpdatePostProcess(scene.PostProcessObject, groups);
            }

            // The activity is applied after the post-process object is copied or updated, because
            // making it visible acts on that object.
            if (groups.HasFlag(SceneViewGroups.Activities))
            {
                // The activity is assigned even when no object exists. It is only made visible
                // when an object is present.
                this.CurrentActivity = scene.CurrentActivity;
                if (postProcessObject != null)
                    ActivityControlViewModel.SetVisibleActivity(this.CurrentActivity, postProcessObject, this);
            }

            // The legends are rebuilt after the post-process update so that they are not
            // overwritten by the copied state.
            if (groups.HasFlag(SceneViewGroups.Results) && postProcessObject != null)
            {
                foreach (var type in AtenaStudio.Utils.HelperFunctions.GetValuesOfEnum<ResultType>())
                {
                    // Legends are set only for result types that are marked as shown.
                    if (this.SavedShowData[type])
                    {
                        // The legend text comes from the type, the location enum name and the item
                        // index. For example, a shown Scalar entry with item index 0 passes 0,
                        // while a vector entry usually passes -1.
                        string legendValue = StructureToolboxViewModel.GetLegendValueString(this.SavedDataType[type], this.SavedDataLocation[type].ToString(), this.SavedDataItemIndex[type]);
                        postProcessObject.SetResultLegendValueString(type, legendValue);
                    }
                }
            }

            // Callers that copy into an already displayed scene pass true. The copy constructor
            // passes false.
            if (invokeRedraw)
            {
                this.InvokeRedraw();
            }
        }

        /// <summary>
        /// Each frame runs the same steps. The object is created on first use, the background image
        /// is handled, the screen is cleared or the buffer left as is, the object renders, and a
        /// failed render closes the window.
        /// </summary>
        public override void Draw()
        {
            // Stays null unless an object was actually created, so the finally block only disposes
            // a cursor that was shown.
            WaitCursor waitCursor = null;

            // The post-process object is created lazily on the first draw, while the GL context of
            // this control is current. A projection is picked from the model's dimension: z for
            // 3D, xy otherwise.
            if (this.PostProcessObject == null)
            {
                try
                {
                    // CreateNew can return null. Draw then skips the setup below and reaches the
                    // early return further down.
                    postProcessObject = PostProcess.CreateNew(this.isPreprocessorMode);

                    if (postProcessObject != null)
                    {
                        // The wait cursor covers projection setup, UpdatePostProcessObject and the
                        // NeedsToLoadInitialState handlers, which may load a full saved scene.
                        waitCursor = new WaitCursor();
                        if (postProcessObject.Is3D)
                        {
                            this.SetPredefinedProjection(CcPredefinedProjection.Front);
                        }
                        else
                        {
                            this.SetPredefinedProjection(CcPredefinedProjection.Top);
                        }

                        // No redraw is requested here because this already runs inside Draw.
                        // PostProcessChanged is still raised.
                        this.UpdatePostProcessObject(false);

                        // Listeners load the saved state only after the object exists, because
                        // DeserializeFrom does nothing without it.
                        if (this.NeedsToLoadInitialState != null)
                        {
                            this.NeedsToLoadInitialState(this, EventArgs.Empty);
                        }
                    }
                }
                finally
                {
                    // The cursor is disposed even when a handler of NeedsToLoadInitialState
                    // throws.
                    if (waitCursor != null)
                    {
                        waitCursor.Dispose();
                        waitCursor = null;
                    }
                }
            }

            // Passed to RenderScene. It becomes false only when the background branch has already
            // cleared the screen and drawn the image.
            bool needToClearScreen = true;

            // load texture, if set
            if (this.ShowBackgroundTexture)
            {
                // The texture is rebuilt only after the path, visibility or transparency changed.
                // Those setters raise this flag, which avoids reloading the file on every frame.
                if(this.NeedToUpdateBackgroundTextureHandler)
                {
                    // The previous GL texture is released before loading a new one. A handle of 0
                    // means no texture is held.
                    if(this.backgroundTextureHandler > 0)
                    {
                        GL.DeleteTexture(this.backgroundTextureHandler);
                    }
                    // A missing file or a null path leaves the handle at 0, so no background is
                    // drawn without an error.
                    if(BackgroundTexturePath != null && File.Exists(BackgroundTexturePath))
                    {
                        // The transparency is passed to the loader, so a change to it requires a
                        // reload rather than a new blend setting.
                        backgroundTextureHandler = loadTexture(BackgroundTexturePath, false, BackgroundTextureTransparency, out backgroundTextureWidth, out backgroundTextureHeight);
                    }
                    else
                    {
                        // A null path or missing file sets the handle to 0 even when a texture was
                        // deleted just above, so a stale handle is never kept.
                        backgroundTextureHandler = 0;
                    }
                    // The flag is cleared even when nothing was loaded, so a missing file is not
                    // checked again on every frame until a setter changes something.
                    this.NeedToUpdateBackgroundTextureHandler = false;
                }
                // The background is drawn only when a texture is loaded, it is not fully
                // transparent (transparency below 1), the scene is not in post-selection mode and
                // a post-process object exists. In all other cases RenderScene clears the screen
                // itself.
                if (this.backgroundTextureHandler > 0 && BackgroundTextureTransparency < 1 && Scene.ControlMode != SceneControlMode.SelectPost && this.PostProcessObject!= null)
                {
                    // The clear colour here depends only on inversion and ignores whether the
                    // scene is active, unlike the colour chosen further down.
                    if (this.PostProcessObject.InvertBackgroundColor)
                    {
                        GL.ClearColor(BackgroundColorActiveInverted);
                    }
                    else
                    {
                        GL.ClearColor(BackgroundColorActive);
                    }
                    // The screen was just cleared and the image drawn, so RenderScene must not
                    // clear again or it would erase the background.
                    needToClearScreen = false;
                    // Both colour and depth are cleared, so the image starts on an empty depth
                    // buffer before RenderScene draws the model.
                    GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
                    // The image is drawn before RenderScene, so the model appears on top of it.
                    this.drawBackgroundTexture(this.backgroundTextureHandler);
                }
            }

            // When creation failed, nothing else can be drawn. Outside the preprocessor the window
            // is cleared to the active colour, and in preprocessor mode the buffer is left as is.
            if (this.PostProcessObject == null)
            {
                // In preprocessor mode the early return leaves the buffer untouched, including any
                // background drawn just above.
                if (!this.isPreprocessorMode)
                {
                    GL.ClearColor(BackgroundColorActive);
                    GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
                }

                // Without an object there is nothing to render, so the rest of Draw is skipped.
                return;
            }

            // Both modes leave Modelview as the current matrix stack before RenderScene runs.
            GL.MatrixMode(MatrixMode.Modelview);

            // In preprocessor mode the modelview matrix and clear colour are left to the
            // post-process object. Otherwise the arcball rotation is loaded and the clear colour
            // is picked by active state and inversion.
            if (!this.isPreprocessorMode)
            {
                GL.MatrixMode(MatrixMode.Modelview);
                // The arcball's rotation replaces the whole modelview matrix. Earlier transforms
                // on that stack do not carry into the frame.
                GL.LoadMatrix(this.arcBall.GetRotationMatrixInArray());

                // Four clear colours are possible: active or inactive, each plain or inverted. For
                // example, an inactive scene with InvertBackgroundColor set uses
                // BackgroundColorNonActiveInverted.
                if (this.IsActive)
                {
                    if (this.PostProcessObject.InvertBackgroundColor)
                    {
                        GL.ClearColor(Scene.BackgroundColorActiveInverted);
                    }
                    else
                    {
                        GL.ClearColor(Scene.BackgroundColorActive);
                    }
                }
                else
                {
                    if (this.PostProcessObject.InvertBackgroundColor)
                    {
                        GL.ClearColor(Scene.BackgroundColorNonActiveInverted);
                    }
                    else
                    {
                        GL.ClearColor(Scene.BackgroundColorNonActive);
                    }
                }

            }


            try
            {
                // RenderScene receives the window handle and whether to clear. It returns true
                // only when the frame finished completely.
                bool drawCompletedFully = this.PostProcessObject.RenderScene(this.WindowHandle, needToClearScreen);

                // A partial render leaves a redraw pending. The view centre is fixed only once a
                // frame has completed fully.
                this.ForcedRedrawPending = !drawCompletedFully;

                if (!this.ForcedRedrawPending)
                {
                    // This stays set until ZoomToFit releases it again.
                    this.PostProcessObject.FixViewCenterCoords = true;
                }
            }
            catch (Exception e)
            {
                // The message includes the exception's stack trace, followed by a note that the
                // window will close.
                WindowManager.ReportMessage("Exception occured while drawing the structure." + Environment.NewLine +
                    "(" + e.StackTrace + ")" + Environment.NewLine + Environment.NewLine +
                    "Structure window will be closed.",
                    "Error while drawing the structure",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);

                // The object is dropped through the property, which runs UpdatePostProcessObject
                // and raises PostProcessChanged before the window is asked to close.
                this.PostProcessObject = null;

                // The handler is copied to a local first, so the null check and the call act on
                // the same delegate.
                EventHandler handler = this.NeedsToClose;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// This always returns false, so zooming never requires a forced redraw.
        /// </summary>
        public static bool ZoomNeedsForceToRedraw()
        {
            return false;
        }

        /// <summary>
        /// [All] always comes first, holding every group. A dimension activity is added only when
        /// the model has groups of that dimension. For example, a model with only 1D and 3D groups
        /// gets [All], [1D] and [3D].
        /// </summary>
        static void createDefaultActivities(PostProcess postProcess)
        {
            // The list is built locally and handed to the project in one call at the end.
            List<Activity> activities = new List<Activity>();
            List<ElementGroup> allGroups = postProcess.GetAllElementGroups();

            // create [All] activity
            Activity allActivity = new Activity(false);
            allActivity.Title = "[All]";
            // Each group's ID and ShowOnlyLines flag are carried into a new ActivityGroup. The
            // [All] activity therefore lists the model's groups in GetAllElementGroups order.
            allActivity.Groups = allGroups.Select(g => new ActivityGroup(g.ID, g.ShowOnlyLines)).ToList();
            activities.Add(allActivity);

            // create [1D], [2D], and [3D] activity
            for (int dimension = 1; dimension <= 3; dimension++)
            {
                // Groups are filtered by their Dimension value. Groups whose dimension is outside
                // 1 to 3 appear only in [All].
                List<ActivityGroup> activityGroups = allGroups.Where(g => g.Dimension == dimension).Select(g => new ActivityGroup(g.ID, g.ShowOnlyLines)).ToList();
                if (activityGroups.Count > 0)
                {
                    Activity dimensionActivity = new Activity(false);
                    // The format gives titles such as [2D] for dimension 2.
                    dimensionActivity.Title = string.Format("[{0}D]", dimension);
                    dimensionActivity.Groups = activityGroups;
                    activities.Add(dimensionActivity);
                }
            }

            // UpdatePostProcessObject only calls this while the project reports no default
            // activities, so the list is added once per project.
            Analysis.Current.ParentProject.AddDefaultActivities(activities);
        }

        /// <summary>
        /// Does nothing without a post-process object. Otherwise it resets the camera and asks for
        /// two redraws.
        /// </summary>
        public void ZoomToFit()
        {
            if (this.PostProcessObject != null)
            {
                // The view centre is released so that ResetCamera can move it. Draw fixes it again
                // after the next complete render.
                this.PostProcessObject.FixViewCenterCoords = false;
                // ResetCamera runs after the centre is released, so it is free to move the view
                // centre.
                this.PostProcessObject.ResetCamera();
                // The first, forced redraw renders the reset camera. The second redraw runs after
                // the font-size flag is set and shows no wait cursor.
                bool forceToRedraw = true;
                // This forced redraw is dropped while IsEnabledForceRedraw is false. The second,
                // non-forced redraw still goes through.
                this.InvokeRedraw(forceToRedraw);

                // The flag is raised after the forced redraw, so the font size of cut-plane labels
                // is recalculated during the second redraw.
                this.PostProcessObject.UpdateCutPlanesFontSizeNeeded = true;
                // Non-forced and without a wait cursor, so it runs even when forced redraws are
                // disabled.
                this.InvokeRedraw(false, true);
            }
        }

        /// <summary>
        /// Brings the scene in line with the current object: visible groups are reset, default
        /// activities are ensured and an activity is picked. Then it requests a redraw and notifies
        /// subscribers. When the object is null, only the redraw and the event happen.
        /// </summary>
        public void UpdatePostProcessObject(bool invokeRedraw = true)
        {
            if (this.PostProcessObject != null)
            {
                // Called on every update, so visible groups set before a new object was assigned
                // do not carry over.
                this.PostProcessObject.ResetVisibleGroups();

                // Default activities are created once per project, not once per scene.
                if (!Analysis.Current.ParentProject.HasDefaultActivities)
                {
                    createDefaultActivities(this.PostProcessObject);
                }

                // An activity already set, for example by DeserializeFrom or ApplySceneView, is
                // kept. FirstOrDefault gives null when the project has no activities.
                if (this.CurrentActivity == null)
                {
                    // set activity [All] as current
                    this.CurrentActivity = Analysis.Current.ParentProject.Activities.FirstOrDefault();
                }
            }

            // Draw passes false here because it is already drawing. The property setter in
            // preprocessor mode passes false when clearing the object.
            if (invokeRedraw)
            {
                this.InvokeRedraw();
            }

            // The event is raised even when no redraw was requested and when the object is null.
            if (PostProcessChanged != null)
            {
                PostProcessChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Walks every result type and either parks a shown result whose data cannot be found or
        /// brings back a parked one whose data exists again. Without a post-process object it does
        /// nothing.
        /// </summary>
        public void ProcessUnavailableDisplayedResults()
        {
            if (this.PostProcessObject != null)
            {
                // reset savedShowData values for unavailable structures
                foreach (ResultType type in AtenaStudio.Utils.HelperFunctions.GetValuesOfEnum<ResultType>())
                {
                    // A request id of 0 or below means the saved result is not available in the
                    // current data. Its selection is moved to the Unavailable dictionaries and its
                    // display is cleared.
                    if (this.SavedShowData[type] && PostProcess.getRequestId(this.SavedDataType[type], this.SavedDataLocation[type]) <= 0)
                    {
                        // The current selection is copied aside before the Saved entries are
                        // cleared, so the same selection can be restored later.
                        this.UnavailableDataType[type] = this.SavedDataType[type];
                        this.UnavailableDataLocation[type] = this.SavedDataLocation[type];
                        this.UnavailableDataItemIndex[type] = this.SavedDataItemIndex[type];

                        // The four Saved entries are reset to the same no-selection values that
                        // the constructor uses.
                        this.SavedShowData[type] = false;
                        // Location 0 is written through the enum, which resets it to the enum's
                        // zero value.
                        this.SavedDataLocation[type] = 0;
                        this.SavedDataType[type] = null;
                        // -1 again means that no item is selected.
                        this.SavedDataItemIndex[type] = -1;

                        // The displayed data of this result type is removed from the view.
                        this.PostProcessObject.ClearResultData(type, false);
                    }
                    else if (PostProcess.getRequestId(this.UnavailableDataType[type], this.UnavailableDataLocation[type]) > 0 && this.UnavailableDataItemIndex[type] != -1)
                    {
                        // This branch runs when the type is not shown with missing data and a
                        // parked selection now has a positive request id and an item index other
                        // than -1. For example, a parked Scalar with item index 2 whose data
                        // reappears is shown again at index 2.
                        this.SavedShowData[type] = true;
                        this.SavedDataType[type] = this.UnavailableDataType[type];
                        this.SavedDataLocation[type] = this.UnavailableDataLocation[type];
                        this.SavedDataItemIndex[type] = this.UnavailableDataItemIndex[type];

                        // The legend is built from type, location text and item index, the same
                        // way as in ApplySceneView.
                        string legendValue = AtenaStudio.ViewModel.StructureToolboxViewModel.GetLegendValueString(this.SavedDataType[type], this.SavedDataLocation[type].ToString(), this.SavedDataItemIndex[type]);
                        this.PostProcessObject.SetResultLegendValueString(type, legendValue);
                        // The restored data is displayed with the parked item index and location,
                        // now copied into the Saved entries.
                        this.PostProcessObject.DisplayResultData(type, this.SavedDataType[type], this.SavedDataItemIndex[type], this.SavedDataLocation[type]);

                        // The parked entry is cleared, so the same selection is not restored
                        // twice.
                        this.UnavailableDataType[type] = default(string);
                        this.UnavailableDataLocation[type] = default(DataLocation);
                        this.UnavailableDataItemIndex[type] = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Only raises a flag on the object. No redraw is requested, so the recalculation takes
        /// effect on the next redraw from elsewhere.
        /// </summary>
        public void RecalculateCutPlaneAnnotations()
        {
            if(this.postProcessObject != null)
            {
                this.postProcessObject.NeedToRecalculatePlaneAnnotations = true;
            }
        }

        /// <summary>
        /// Overrides the base redraw request. It may refuse forced requests, optionally shows a
        /// wait cursor and marks the object as forced before asking the base to redraw.
        /// </summary>
        public override void InvokeRedraw(bool forceToRedraw = true, bool dontShowWaitCursor = false)
        {
            // Forced redraws are dropped while forced redraw is disabled, while non-forced
            // requests still go through.
            if (!this.IsEnabledForceRedraw && forceToRedraw)
            {
                return;
            }

            WaitCursor waitCursor = null;
            try
            {
                if (!dontShowWaitCursor)
                {
                    waitCursor = new WaitCursor();
                }

                // The forced flag on the post-process object is set only for forced redraws.
                if (this.PostProcessObject != null && forceToRedraw)
                {
                    // Non-forced requests leave the object's forced flag as it was.
                    this.PostProcessObject.IsForcedToRedraw = true;
                }

                // OnRedrawNeeded comes from the base scene. The cursor stays visible while it
                // runs.
                this.OnRedrawNeeded();
            }
            finally
            {
                if (waitCursor != null)
                {
                    // Disposed in finally, so the cursor is restored even if OnRedrawNeeded
                    // throws.
                    waitCursor.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the identity in the form that Serialize writes as the Guid attribute.
        /// </summary>
        public string GetGuidString()
        {
            // The "N" format is 32 hex digits without hyphens, which is what DeserializeFrom
            // expects.
            return this.guid.ToString("N");
        }

        /// <summary>
        /// Text it cannot parse, including null, returns without changing anything.
        /// </summary>
        public void SetGuid(string parameter)
        {
            Guid value;
            // Unlike the loader, this accepts any Guid format that Guid.TryParse understands. Text
            // it cannot parse leaves the current guid unchanged.
            if (Guid.TryParse(parameter, out value))
            {
                this.guid = value;
            }
        }

        /// <summary>
        /// Writes one element with nested child elements. Without a post-process object it returns
        /// before writing anything, so the caller gets no element for this scene.
        /// </summary>
        public void Serialize(XmlWriter writer, SceneView sceneView, string windowTitle = null)
        {
            if(this.postProcessObject == null)
            {
                return;
            }

            // One writer serves both saved views ("View") and window scenes ("Scene"). The
            // view-only attributes and Groups below depend on the same sceneView check.
            if (sceneView != null)
            {
                // A non-null sceneView selects the View element and adds IsDefault and Groups.
                // Otherwise a Scene element with a Guid is written.
                writer.WriteStartElement("View");
            }
            else
            {
                // Scene elements carry a Guid, which DeserializeFrom restores only when it is
                // called without a sceneView.
                writer.WriteStartElement("Scene");
            }

            if(!string.IsNullOrWhiteSpace(windowTitle))
            {
                // A null, empty or whitespace title writes no attribute. DeserializeOnlyTitleFrom
                // then returns null.
                writer.WriteAttributeString("Title", windowTitle);
            }

            if (sceneView != null)
            {
                // bool.ToString writes True or False. The (bool) casts on XAttribute in
                // DeserializeFrom read these values back.
                writer.WriteAttributeString("IsDefault", sceneView.IsDefault.ToString());
            }
            // The constant is written unconditionally, so every element written here takes the
            // PlanesProperties path when it is loaded.
            writer.WriteAttributeString("VersionId", VersionId.ToString());

            // Only scene elements get a Guid. Views are shared settings and must not change a
            // window's identity.
            if (sceneView == null)
            {
                writer.WriteAttributeString("Guid", this.GetGuidString());
            }

            // IndexOf returns -1 for an activity that is not in the project's list. The loader's
            // range check then ignores that value.
            if (this.CurrentActivity != null)
            {
                // The activity is stored as its position in the project's activity list. That
                // position is only meaningful against the same list order when the file is loaded.
                writer.WriteAttributeString("CurrentActivityIndex", Analysis.Current.ParentProject.Activities.IndexOf(this.CurrentActivity).ToString());
            }

            // Written at the top level of the element, outside any child element. The loader reads
            // it from the same place.
            writer.WriteAttributeString("DrawFullModelOutline", this.postProcessObject.DrawFullModelOutline.ToString());
            // Written as the enum name. The loader parses it case-insensitively and keeps the
            // current style when the name does not parse.
            writer.WriteAttributeString("ViewStyle", this.postProcessObject.GetModelViewStyle().ToString());
            // The four light components are joined with ';' in the invariant number format, which
            // DeserializeLightPositionFromString parses.
            writer.WriteAttributeString("LightPosition", string.Join(";", new float[] { this.lightPosition.X, this.lightPosition.Y, this.lightPosition.Z, this.lightPosition.W }.Select(v => v.ToString(CultureInfo.InvariantCulture))));

            if (sceneView != null)
            {
                // Inside Groups the attribute names differ in one place from the flags:
                // ColorScales is written as ColorScale. The loader uses the same names, so both
                // must be changed together.
                writer.WriteStartElement("Groups");
                // A group is written only when it is checked. The loader resets CheckedGroups to 0
                // and ORs in present flags, so a missing attribute means unchecked.
                if (sceneView.CheckedGroups.Has(SceneViewGroups.General))
                {
                    // Inside this check the written value is always True. Unchecked groups are
                    // simply left out.
                    writer.WriteAttributeString("General", sceneView.CheckedGroups.Has(SceneViewGroups.General).ToString());
                }
                if (sceneView.CheckedGroups.Has(SceneViewGroups.Camera))
                {
                    writer.WriteAttributeString("Camera", sceneView.CheckedGroups.Has(SceneViewGroups.Camera).ToString());
                }
                if (sceneView.CheckedGroups.Has(SceneViewGroups.ViewStyle))
                {
                    writer.WriteAttributeString("ViewStyle", sceneView.CheckedGroups.Has(SceneViewGroups.ViewStyle).ToString());
                }
                if (sceneView.CheckedGroups.Has(SceneViewGroups.Deformations))
                {
                    writer.WriteAttributeString("Deformations", sceneView.CheckedGroups.Has(SceneViewGroups.Deformations).ToString());
                }
                if (sceneView.CheckedGroups.Has(SceneViewGroups.Cracks))
                {
                    writer.WriteAttributeString("Cracks", sceneView.CheckedGroups.Has(SceneViewGroups.Cracks).ToString());
                }
                if (sceneView.CheckedGroups.Has(SceneViewGroups.Results))
                {
                    writer.WriteAttributeString("Results", sceneView.CheckedGroups.Has(SceneViewGroups.Results).ToString());
                }
                if (sceneView.CheckedGroups.Has(SceneViewGroups.ColorScales))
                {
                    writer.WriteAttributeString("ColorScale", sceneView.CheckedGroups.Has(SceneViewGroups.ColorScales).ToString());
                }
                if (sceneView.CheckedGroups.Has(SceneViewGroups.Activities))
                {
                    writer.WriteAttributeString("Activities", sceneView.CheckedGroups.Has(SceneViewGroups.Activities).ToString());
                }
                if (sceneView.CheckedGroups.Has(SceneViewGroups.Cuts))
                {
                    writer.WriteAttributeString("Cuts", sceneView.CheckedGroups.Has(SceneViewGroups.Cuts).ToString());
                }
                if (sceneView.CheckedGroups.Has(SceneViewGroups.ValueLimit))
                {
                    writer.WriteAttributeString("ValueLimit", sceneView.CheckedGroups.Has(SceneViewGroups.ValueLimit).ToString());
                }
                if (sceneView.CheckedGroups.Has(SceneViewGroups.Clipping))
                {
                    writer.WriteAttributeString("Clipping", sceneView.CheckedGroups.Has(SceneViewGroups.Clipping).ToString());
                }
                if (sceneView.CheckedGroups.Has(SceneViewGroups.Selections))
                {
                    writer.WriteAttributeString("Selections", sceneView.CheckedGroups.Has(SceneViewGroups.Selections).ToString());
                }
                // Closes Groups. Everything after this belongs to the View or Scene element.
                writer.WriteEndElement();
            }

            // Holds the rotation, the zoom frame and both scroll positions. The loader reads each
            // attribute independently.
            writer.WriteStartElement("Camera");
            // The arcball writes its own text format. Only arcBall.DeserializeFromString needs to
            // understand it.
            writer.WriteAttributeString("RotationMatrix", this.arcBall.SerializeToString());
            // The values are joined with ';' in invariant format. The loader accepts only exactly
            // 16 values and otherwise passes null on to SetZoomInFrameMatrix.
            writer.WriteAttributeString("ZoomInFrameMatrix", string.Join(";", this.postProcessObject.GetZoomInFrameMatrix().Select(v => v.ToString(CultureInfo.InvariantCulture))));
            // XmlConvert writes doubles in a culture-independent form that the (double) cast on
            // XAttribute parses back.
            writer.WriteAttributeString("HorizontalScrollPosition", XmlConvert.ToString(this.postProcessObject.HorizontalScrollPosition));
            writer.WriteAttributeString("VerticalScrollPosition", XmlConvert.ToString(this.postProcessObject.VerticalScrollPosition));
            writer.WriteEndElement();

            // Show is always written. When the element has no Show, the loader turns the deformed
            // model on.
            writer.WriteStartElement("Deformations");
            // The remaining deformation settings are written even when Show is false, but the
            // loader skips them in that case.
            writer.WriteAttributeString("Show", this.postProcessObject.DrawDeformedModel.ToString());
            writer.WriteAttributeString("UseRelativeDeformationsScale", this.postProcessObject.UseRelativeDeformationsScale.ToString());
            writer.WriteAttributeString("DeformationsScale", XmlConvert.ToString(this.postProcessObject.DeformationsScale));
            writer.WriteAttributeString("UndeformedModelStyle", this.postProcessObject.GetUndeformedModelStyle().ToString());
            // The data type is written only when it is non-empty. A file without it leaves the
            // deformation data type unchanged on load.
            var deformationsType = this.postProcessObject.GetCurrentDeformationsDataType();
            if (!string.IsNullOrEmpty(deformationsType))
            {
                writer.WriteAttributeString("DeformationsDataType", deformationsType);
            }
            writer.WriteEndElement();

            // Crack display settings. Each is read back only when present.
            writer.WriteStartElement("Cracks");
            writer.WriteAttributeString("CracksStyle", this.postProcessObject.CracksStyle.ToString());
            // Written with int.ToString and read back with the (int) cast on XAttribute.
            writer.WriteAttributeString("MaxCracksLevel", this.postProcessObject.MaxCracksLevel.ToString());
            writer.WriteAttributeString("MinCracksWidth", XmlConvert.ToString(this.postProcessObject.MinCracksWidth));
            writer.WriteAttributeString("UseAutoCrackWidthMultiplier", this.postProcessObject.UseAutoCrackWidthMultiplier.ToString());
            writer.WriteAttributeString("CracksWidthMultiplier", XmlConvert.ToString(this.postProcessObject.CracksWidthMultiplier));
            writer.WriteEndElement();

            // Show, Location, DataType and DataItemIndex come from the Saved dictionaries of this
            // scene, while DrawIsoAreas comes from the post-process object.
            writer.WriteStartElement("ScalarData");
            writer.WriteAttributeString("Show", this.SavedShowData[ResultType.Scalar].ToString());
            // Written as the DataLocation enum name. The loader keeps the current location when
            // the name does not parse.
            writer.WriteAttributeString("Location", this.SavedDataLocation[ResultType.Scalar].ToString());

            writer.WriteAttributeString("DataType", this.SavedDataType[ResultType.Scalar]);
            // Scalar and Evolution are the two result types that store an item index.
            writer.WriteAttributeString("DataItemIndex", this.SavedDataItemIndex[ResultType.Scalar].ToString());

            // The loader applies this flag only when Show is true, and it must be read before the
            // colour scales, which take it as input.
            writer.WriteAttributeString("DrawIsoAreas", this.postProcessObject.ScalarDrawIsoAreas.ToString());
            writer.WriteEndElement();

            // Evolution results use the element name Evolution1DData. The loader looks for the
            // same name.
            writer.WriteStartElement("Evolution1DData");
            writer.WriteAttributeString("Show", this.SavedShowData[ResultType.Evolution].ToString());
            writer.WriteAttributeString("Location", this.SavedDataLocation[ResultType.Evolution].ToString());

            writer.WriteAttributeString("DataType", this.SavedDataType[ResultType.Evolution]);
            writer.WriteAttributeString("DataItemIndex", this.SavedDataItemIndex[ResultType.Evolution].ToString());
            writer.WriteEndElement();

            // No DataItemIndex is written for vectors, so the loader displays them with item index
            // -1.
            writer.WriteStartElement("VectorData");
            writer.WriteAttributeString("Show", this.SavedShowData[ResultType.Vector].ToString());
            writer.WriteAttributeString("Location", this.SavedDataLocation[ResultType.Vector].ToString());

            writer.WriteAttributeString("DataType", this.SavedDataType[ResultType.Vector]);
            // Unlike the scalar flag, the vector DrawIsoAreas flag is read back whether or not the
            // vector result is shown.
            writer.WriteAttributeString("DrawIsoAreas", this.postProcessObject.VectorDrawIsoAreas.ToString());

            writer.WriteEndElement();

            // Written the same way as VectorData, without an item index.
            writer.WriteStartElement("TensorData");
            writer.WriteAttributeString("Show", this.SavedShowData[ResultType.Tensor].ToString());
            writer.WriteAttributeString("Location", this.SavedDataLocation[ResultType.Tensor].ToString());

            writer.WriteAttributeString("DataType", this.SavedDataType[ResultType.Tensor]);
            writer.WriteAttributeString("DrawIsoAreas", this.postProcessObject.TensorDrawIsoAreas.ToString());

            writer.WriteEndElement();

            // Display settings that apply across all result types, together with the background
            // image settings of this scene.
            writer.WriteStartElement("GeneralProperties");
            // Written with ToString and read back with an (int) cast.
            writer.WriteAttributeString("Show1dBeamsAnd2dShellsAs3dObjects", this.postProcessObject.Show1dBeamsAnd2dShellsAs3dObjects.ToString());
            writer.WriteAttributeString("InvertBackgroundColor", this.postProcessObject.InvertBackgroundColor.ToString());
            // Writing this round-trips through the ShowBackgroundTexture setter on load, which
            // raises the texture-rebuild flag when the value changes.
            writer.WriteAttributeString("ShowBackgroundTexture", this.ShowBackgroundTexture.ToString());
            // A null path writes no attribute. On load the current path is then kept.
            if (this.BackgroundTexturePath != null) writer.WriteAttributeString("BackgroundTexturePath", this.BackgroundTexturePath.ToString());
            // Written with bool.ToString and read back through the property, which does not
            // request a texture reload.
            writer.WriteAttributeString("KeepAspectRatioOfBackgroundTexture", this.KeepAspectRatioOfBackgroundTexture.ToString());
            // The loader assigns this through the property, so a changed value reloads the texture
            // on the next Draw.
            writer.WriteAttributeString("BackgroundTextureTransparency", XmlConvert.ToString(this.BackgroundTextureTransparency));
            writer.WriteAttributeString("DrawLegend", this.postProcessObject.DrawLegend.ToString());
            writer.WriteAttributeString("IsLegendVertical", this.postProcessObject.IsLegendVertical.ToString());
            writer.WriteAttributeString("ShowAxes", this.postProcessObject.ShowAxes.ToString());
            writer.WriteAttributeString("ShowAxisCross", this.postProcessObject.ShowAxisCross.ToString());
            writer.WriteAttributeString("ShowAxisCrossInRight", this.postProcessObject.ShowAxisCrossInRight.ToString());
            writer.WriteAttributeString("ShowHiddenFaces", this.postProcessObject.ShowHiddenFaces.ToString());
            // FontSize is written with ToString and read back with an (int) cast.
            writer.WriteAttributeString("FontSize", this.postProcessObject.FontSize.ToString());
            // Written with XmlConvert and read back as a float.
            writer.WriteAttributeString("LineWidth", XmlConvert.ToString(this.postProcessObject.LineWidth));
            writer.WriteAttributeString("LineWidth1DElements", XmlConvert.ToString(this.postProcessObject.LineWidth1DElements));
            // Read back with an (int) cast.
            writer.WriteAttributeString("QuadraticsSize", this.postProcessObject.QuadraticsSize.ToString());
            writer.WriteAttributeString("ShowInactiveElements", this.postProcessObject.ShowInactiveElements.ToString());
            writer.WriteAttributeString("ShowGCodePath", this.postProcessObject.ShowGCodePath.ToString());
            // Written as the enum name. Because the loader's parse is case-sensitive, the exact
            // ToString spelling is what must be written.
            writer.WriteAttributeString("SelectMethod", this.postProcessObject.SelectMethod.ToString());
            writer.WriteAttributeString("IsEnabledFaceTransparency", this.postProcessObject.IsEnabledFaceTransparency.ToString());
            writer.WriteAttributeString("FaceTransparencyLevel", XmlConvert.ToString(this.postProcessObject.FaceTransparencyLevel));
            writer.WriteAttributeString("ShowHiddenSymbols", this.postProcessObject.ShowHiddenSymbols.ToString());

            // UseVBO is written only when VBOs can be used. On load, a missing attribute leaves
            // the current value.
            if (this.postProcessObject.CanUseVBO)
            {
                // Files written on a machine without VBO support contain no UseVBO. Loading such a
                // file keeps the current setting.
                writer.WriteAttributeString("UseVBO", this.postProcessObject.UseVBO.ToString());
            }

            // Read back with an (int) cast.
            writer.WriteAttributeString("MaxCachedOutputItemsCount", this.postProcessObject.MaxCachedOutputItemsCount.ToString());

            // Written as the enum name of this scene's RedrawMode, not of the post-process object.
            writer.WriteAttributeString("RedrawMode", this.RedrawMode.ToString());

            // Crack colour components are written as doubles with XmlConvert, four channels each
            // for outline, surface and integration-point cracks.
            writer.WriteAttributeString("CrackOutlineRed", XmlConvert.ToString(this.postProcessObject.CrackOutlineRed));
            writer.WriteAttributeString("CrackOutlineGreen", XmlConvert.ToString(this.postProcessObject.CrackOutlineGreen));
            writer.WriteAttributeString("CrackOutlineBlue", XmlConvert.ToString(this.postProcessObject.CrackOutlineBlue));
            writer.WriteAttributeString("CrackOutlineAlpha", XmlConvert.ToString(this.postProcessObject.CrackOutlineAlpha));
            writer.WriteAttributeString("CrackSurfaceRed", XmlConvert.ToString(this.postProcessObject.CrackSurfaceRed));
            writer.WriteAttributeString("CrackSurfaceGreen", XmlConvert.ToString(this.postProcessObject.CrackSurfaceGreen));
            writer.WriteAttributeString("CrackSurfaceBlue", XmlConvert.ToString(this.postProcessObject.CrackSurfaceBlue));
            writer.WriteAttributeString("CrackSurfaceAlpha", XmlConvert.ToString(this.postProcessObject.CrackSurfaceAlpha));
            writer.WriteAttributeString("CrackInIPsRed", XmlConvert.ToString(this.postProcessObject.CrackInIPsRed));
            writer.WriteAttributeString("CrackInIPsGreen", XmlConvert.ToString(this.postProcessObject.CrackInIPsGreen));
            writer.WriteAttributeString("CrackInIPsBlue", XmlConvert.ToString(this.postProcessObject.CrackInIPsBlue));
            writer.WriteAttributeString("CrackInIPsAlpha", XmlConvert.ToString(this.postProcessObject.CrackInIPsAlpha));
            // The legend background colour is stored the same way, as four separate double
            // channels.
            writer.WriteAttributeString("LegendBackgroundRed", XmlConvert.ToString(this.postProcessObject.LegendBackgroundRed));
            writer.WriteAttributeString("LegendBackgroundGreen", XmlConvert.ToString(this.postProcessObject.LegendBackgroundGreen));
            writer.WriteAttributeString("LegendBackgroundBlue", XmlConvert.ToString(this.postProcessObject.LegendBackgroundBlue));
            writer.WriteAttributeString("LegendBackgroundAlpha", XmlConvert.ToString(this.postProcessObject.LegendBackgroundAlpha));
            writer.WriteEndElement();

            // Vector display settings. Several attributes are written only when a related flag is
            // off, and the loader applies whatever it finds.
            writer.WriteStartElement("VectorProperties");
            writer.WriteAttributeString("LineWidth", XmlConvert.ToString(this.postProcessObject.VectorLineWidth));
            // The flag is always written. The Color attribute follows only when it is true.
            writer.WriteAttributeString("UseOnlyOneColor", this.postProcessObject.VectorUseOnlyOneColor.ToString());
            if (this.postProcessObject.VectorUseOnlyOneColor)
            {
                // Colour channels are stored as fractions and scaled to bytes, with the cast
                // truncating. For example, 0.5 × 255 = 127.5 becomes 127, which reads back as 127
                // / 255 ≈ 0.498. The value is written in the "#AARRGGBB" form of a WPF Color.
                System.Windows.Media.Color c = System.Windows.Media.Color.FromArgb(
                            (byte)(this.postProcessObject.VectorMonoAlpha * 255),
                            (byte)(this.postProcessObject.VectorMonoRed * 255),
                            (byte)(this.postProcessObject.VectorMonoGreen * 255),
                            (byte)(this.postProcessObject.VectorMonoBlue * 255)
                            );
                // The WPF Color text form is what ColorConverter.ConvertFromString parses back in
                // DeserializeFrom.
                writer.WriteAttributeString("Color", c.ToString());
            }

            // Always written. Together with it, the loader applies any range limits that are
            // present, regardless of this flag.
            writer.WriteAttributeString("ShowAllVectors", this.postProcessObject.VectorShowAllVectors.ToString());
            // The range limits are written only when not all vectors are shown. The loader reads
            // them whenever they are present.
            if (!this.postProcessObject.VectorShowAllVectors)
            {
                writer.WriteAttributeString("ShowVectorsMin", XmlConvert.ToString(this.postProcessObject.VectorShowVectorsMin));
                writer.WriteAttributeString("ShowVectorsMax", XmlConvert.ToString(this.postProcessObject.VectorShowVectorsMax));
                writer.WriteAttributeString("ShowVectorsInverse", this.postProcessObject.VectorShowVectorsInverse.ToString());
            }

            // Length and arrow scale are written as doubles through XmlConvert and read back as
            // floats.
            writer.WriteAttributeString("LengthScale", XmlConvert.ToString(this.postProcessObject.VectorLengthScale));
            writer.WriteAttributeString("ArrowScale", XmlConvert.ToString(this.postProcessObject.VectorArrowScale));
            writer.WriteAttributeString("ShowLabels", this.postProcessObject.VectorShowLabels.ToString());

            // The value-range flag and the show-all flag are always written. The min, max and
            // inverse values follow only when ShowAllValues is false.
            writer.WriteAttributeString("ShowValuesRange", this.postProcessObject.VectorShowValuesRange.ToString());
            writer.WriteAttributeString("ShowAllValues", this.postProcessObject.VectorShowAllValues.ToString());
            if (!this.postProcessObject.VectorShowAllValues)
            {
                writer.WriteAttributeString("ShowValuesMinRange", XmlConvert.ToString(this.postProcessObject.VectorShowValuesMinRange));
                writer.WriteAttributeString("ShowValuesMaxRange", XmlConvert.ToString(this.postProcessObject.VectorShowValuesMaxRange));
                writer.WriteAttributeString("ShowValuesInverse", this.postProcessObject.VectorShowValuesInverse.ToString());
            }

            // Written as plain ToString values and read back as bool or int casts.
            writer.WriteAttributeString("ShowLargestValues", this.postProcessObject.VectorShowLargestValues.ToString());
            writer.WriteAttributeString("LargestValuesCount", this.postProcessObject.VectorLargestValuesCount.ToString());
            writer.WriteAttributeString("ValueFormat", this.postProcessObject.VectorValueFormat.ToString());
            writer.WriteAttributeString("ValuePrecision", this.postProcessObject.VectorValuePrecision.ToString());

            writer.WriteEndElement();

            // Tensor display settings, written like the vector ones but with two colours and a
            // min/max count.
            writer.WriteStartElement("TensorProperties");
            writer.WriteAttributeString("LineWidth", XmlConvert.ToString(this.postProcessObject.TensorLineWidth));

            writer.WriteAttributeString("UseOnlyTwoColors", this.postProcessObject.TensorUseOnlyTwoColors.ToString());
            if (this.postProcessObject.TensorUseOnlyTwoColors)
            {
                 // The positive colour is scaled to bytes the same way as the vector colour, with
                 // each channel truncated after multiplying by 255.
                 System.Windows.Media.Color c = System.Windows.Media.Color.FromArgb(
                            (byte)(this.postProcessObject.TensorPositiveAlpha * 255),
                            (byte)(this.postProcessObject.TensorPositiveRed * 255),
                            (byte)(this.postProcessObject.TensorPositiveGreen * 255),
                            (byte)(this.postProcessObject.TensorPositiveBlue * 255)
                            );
                // Both colours are written only while two-colour mode is on. The loader applies
                // each colour whenever it is present.
                writer.WriteAttributeString("PositiveColor", c.ToString());

                c = System.Windows.Media.Color.FromArgb(
                            (byte)(this.postProcessObject.TensorNegativeAlpha * 255),
                            (byte)(this.postProcessObject.TensorNegativeRed * 255),
                            (byte)(this.postProcessObject.TensorNegativeGreen * 255),
                            (byte)(this.postProcessObject.TensorNegativeBlue * 255)
                            );

                // The same variable c is reused for the negative colour after the positive one has
                // been written.
                writer.WriteAttributeString("NegativeColor", c.ToString());
            }

            // The tensor range limits follow the same rule as the vector ones: written only when
            // not all tensors are shown.
            writer.WriteAttributeString("ShowAllTensors", this.postProcessObject.TensorShowAllTensors.ToString());
            if (!this.postProcessObject.TensorShowAllTensors)
            {
                writer.WriteAttributeString("ShowTensorsMin", XmlConvert.ToString(this.postProcessObject.TensorShowTensorsMin));
                writer.WriteAttributeString("ShowTensorsMax", XmlConvert.ToString(this.postProcessObject.TensorShowTensorsMax));
                writer.WriteAttributeString("ShowTensorsInverse", this.postProcessObject.TensorShowTensorsInverse.ToString());
            }

            writer.WriteAttributeString("LengthScale", XmlConvert.ToString(this.postProcessObject.TensorLengthScale));
            writer.WriteAttributeString("ArrowScale", XmlConvert.ToString(this.postProcessObject.TensorArrowScale));
            writer.WriteAttributeString("ShowLabels", this.postProcessObject.TensorShowLabels.ToString());

            writer.WriteAttributeString("ShowValuesRange", this.postProcessObject.TensorShowValuesRange.ToString());
            writer.WriteAttributeString("ShowAllValues", this.postProcessObject.TensorShowAllValues.ToString());
            if (!this.postProcessObject.TensorShowAllValues)
            {
                writer.WriteAttributeString("ShowValuesMinRange", XmlConvert.ToString(this.postProcessObject.TensorShowValuesMinRange));
                writer.WriteAttributeString("ShowValuesMaxRange", XmlConvert.ToString(this.postProcessObject.TensorShowValuesMaxRange));
                writer.WriteAttributeString("ShowValuesInverse", this.postProcessObject.TensorShowValuesInverse.ToString());
            }

            // The min/max flag and count are always written and read back as bool and int.
            writer.WriteAttributeString("ShowMinMaxValues", this.postProcessObject.TensorShowMinMaxValues.ToString());
            writer.WriteAttributeString("MinMaxValuesCount", this.postProcessObject.TensorMinMaxValuesCount.ToString());
            writer.WriteAttributeString("ValueFormat", this.postProcessObject.TensorValueFormat.ToString());
            writer.WriteAttributeString("ValuePrecision", this.postProcessObject.TensorValuePrecision.ToString());

            writer.WriteEndElement();

            // The attribute names here, including the spelling PossitiveRed, PossitiveGreen and
            // PossitiveBlue, are matched character for character by the loader, so a rename must
            // be made on both sides.
            writer.WriteStartElement("Evolution1DProperties");
            writer.WriteAttributeString("Scale", XmlConvert.ToString(this.postProcessObject.Evolution1DScale));
            writer.WriteAttributeString("ShowLabels", this.postProcessObject.Evolution1DShowLabels.ToString());
            writer.WriteAttributeString("ShowGuidingLines", this.postProcessObject.Evolution1DShowGuidingLines.ToString());
            writer.WriteAttributeString("DrawArea", this.postProcessObject.Evolution1DDrawArea.ToString());
            writer.WriteAttributeString("LineWidth", XmlConvert.ToString(this.postProcessObject.Evolution1DLineWidth));
            // UseAutoAxis and the ManualAxis values are read back into the displacement-axis
            // properties, which the loader then pushes into the object.
            writer.WriteAttributeString("UseAutoAxis", this.postProcessObject.Evolution1DUseAutoDisplacementAxis.ToString());
            writer.WriteAttributeString("ManualAxisX", XmlConvert.ToString(this.postProcessObject.Evolution1DDisplacementAxisX));
            writer.WriteAttributeString("ManualAxisY", XmlConvert.ToString(this.postProcessObject.Evolution1DDisplacementAxisY));
            writer.WriteAttributeString("ManualAxisZ", XmlConvert.ToString(this.postProcessObject.Evolution1DDisplacementAxisZ));
            writer.WriteAttributeString("PossitiveRed", XmlConvert.ToString(this.postProcessObject.Evolution1DAboveRed));
            writer.WriteAttributeString("PossitiveGreen", XmlConvert.ToString(this.postProcessObject.Evolution1DAboveGreen));
            writer.WriteAttributeString("PossitiveBlue", XmlConvert.ToString(this.postProcessObject.Evolution1DAboveBlue));
            writer.WriteAttributeString("NegativeRed", XmlConvert.ToString(this.postProcessObject.Evolution1DBelowRed));
            writer.WriteAttributeString("NegativeGreen", XmlConvert.ToString(this.postProcessObject.Evolution1DBelowGreen));
            writer.WriteAttributeString("NegativeBlue", XmlConvert.ToString(this.postProcessObject.Evolution1DBelowBlue));
            // The format and precision are written as integers and read back with (int) casts.
            writer.WriteAttributeString("ValueFormat", this.postProcessObject.Evolution1DValueFormat.ToString());
            writer.WriteAttributeString("ValuePrecision", this.postProcessObject.Evolution1DValuePrecision.ToString());
            writer.WriteEndElement();

            // Plane settings. The loader reads this element only when VersionId is above 0, which
            // every element written here satisfies.
            writer.WriteStartElement("PlanesProperties");
            // Written with XmlConvert and read back as a double.
            writer.WriteAttributeString("CutPlanesFontSize", XmlConvert.ToString(this.postProcessObject.CutPlanesFontSize));
            writer.WriteAttributeString("ClippingAutomaticUpdatePosition", this.postProcessObject.ClippingAutomaticUpdatePosition.ToString());
            writer.WriteAttributeString("CutsAutomaticUpdatePosition", this.postProcessObject.CutsAutomaticUpdatePosition.ToString());
            writer.WriteAttributeString("CutPlaneViewStyle", this.postProcessObject.CutPlaneViewStyle.ToString());
            writer.WriteAttributeString("UseRelativePlanesDelta", this.postProcessObject.UseRelativePlanesDelta.ToString());
            writer.WriteAttributeString("RelativePlanesDelta", XmlConvert.ToString(this.postProcessObject.RelativePlanesDelta));
            writer.WriteAttributeString("AbsolutePlanesDeltaX", XmlConvert.ToString(this.postProcessObject.AbsolutePlanesDeltaX));
            writer.WriteAttributeString("AbsolutePlanesDeltaY", XmlConvert.ToString(this.postProcessObject.AbsolutePlanesDeltaY));
            writer.WriteAttributeString("AbsolutePlanesDeltaZ", XmlConvert.ToString(this.postProcessObject.AbsolutePlanesDeltaZ));
            // The six per-quantity scales of the 1D evolutions are written as doubles.
            writer.WriteAttributeString("Evolutions1DScale_Nx", XmlConvert.ToString(this.postProcessObject.Evolutions1DScale_Nx));
            writer.WriteAttributeString("Evolutions1DScale_Vy", XmlConvert.ToString(this.postProcessObject.Evolutions1DScale_Vy));
            writer.WriteAttributeString("Evolutions1DScale_Vz", XmlConvert.ToString(this.postProcessObject.Evolutions1DScale_Vz));
            writer.WriteAttributeString("Evolutions1DScale_Mx", XmlConvert.ToString(this.postProcessObject.Evolutions1DScale_Mx));
            writer.WriteAttributeString("Evolutions1DScale_My", XmlConvert.ToString(this.postProcessObject.Evolutions1DScale_My));
            writer.WriteAttributeString("Evolutions1DScale_Mz", XmlConvert.ToString(this.postProcessObject.Evolutions1DScale_Mz));
            // The two shared-displacement flags are written as bools.
            writer.WriteAttributeString("SameEvolution1DDisplacementForForces", this.postProcessObject.SameEvolution1DDisplacementForForces.ToString());
            writer.WriteAttributeString("SameEvolution1DDisplacementForMoments", this.postProcessObject.SameEvolution1DDisplacementForMoments.ToString());
            writer.WriteEndElement();

            // Each result type's colour-scale settings are written as a separate named element,
            // which the loader finds by the same name.
            ColorScale.ColorScale cs = new ColorScale.ColorScale(this.postProcessObject.GetColorScaleSettings(ResultType.Scalar), false);
            // One ColorScale wraps the scalar settings and writes the element ScalarColorScale.
            // The loader also accepts an element named ColorScale in its place.
            cs.Serialize(writer, "ScalarColorScale");

            cs = new ColorScale.ColorScale(this.postProcessObject.GetColorScaleSettings(ResultType.Vector), false);
            // The variable is reused for each result type. Each call writes one separately named
            // element.
            cs.Serialize(writer, "VectorColorScale");

            cs = new ColorScale.ColorScale(this.postProcessObject.GetColorScaleSettings(ResultType.Tensor), false);
            cs.Serialize(writer, "TensorColorScale");

            // The option is written as an enum name and the two limits as doubles. The loader
            // parses the option case-insensitively.
            writer.WriteStartElement("ValueLimit");
            writer.WriteAttributeString("ValueLimitsOption", this.postProcessObject.ValueLimitsOption.ToString());
            writer.WriteAttributeString("LimitValueMin", XmlConvert.ToString(this.postProcessObject.LimitValueMin));
            writer.WriteAttributeString("LimitValueMax", XmlConvert.ToString(this.postProcessObject.LimitValueMax));
            writer.WriteEndElement();

            // The cut planes drive the loop below. Annotations, generators and evolutions are
            // looked up per plane from the dictionaries fetched next.
            List<PlaneDefinition> planes = this.postProcessObject.GetCutPlanes();
            Dictionary<PlaneDefinition, PlaneAnnotation> cutPlaneAnnotations = this.postProcessObject.GetCutPlaneAnnotations();
            Dictionary<PlaneDefinition, PlanesGenerator> cutPlanesGenerators = this.postProcessObject.GetCutPlanesGenerators();
            // Evolutions are keyed by generator, not by plane, so each is reached through the
            // generator found for its plane.
            Dictionary<PlanesGenerator, Planes1DEvolution> cutPlanes1DEvolutions = this.postProcessObject.GetCutPlanes1DEvolutions();

            // An empty or null list writes no CutPlanes element. The loader then leaves the
            // existing cut planes untouched.
            if (planes != null && planes.Count > 0)
            {
                // The post-process object's CutPlaneAxisScale is written as RelativeArrowSize, and
                // the loader maps it back to the same property.
                writer.WriteStartElement("CutPlanes");
                writer.WriteAttributeString("RelativeArrowSize", XmlConvert.ToString(this.postProcessObject.CutPlaneAxisScale));

                foreach (PlaneDefinition plane in planes)
                {
                    writer.WriteStartElement("CutPlane");
                    // The plane's attributes go on the CutPlane element itself. The optional child
                    // elements follow.
                    serializePlaneDefinition(writer, plane);

                    PlaneAnnotation annotation;
                    // A plane without an annotation entry gets no PlaneAnnotation child.
                    if (cutPlaneAnnotations != null && cutPlaneAnnotations.TryGetValue(plane, out annotation))
                    {
                        writer.WriteStartElement("PlaneAnnotation");
                        serializePlaneAnnotation(writer, annotation);
                        writer.WriteEndElement();
                    }

                    // Initialized to null so that the evolution check below can test whether this
                    // plane had a generator.
                    PlanesGenerator generator = null;
                    if (cutPlanesGenerators != null && cutPlanesGenerators.TryGetValue(plane, out generator))
                    {
                        writer.WriteStartElement("PlanesGenerator");
                        serializePlanesGenerator(writer, generator);
                        writer.WriteEndElement();
                    }

                    Planes1DEvolution evolution1D;
                    // An evolution is written only when the plane has a generator, because
                    // evolutions are keyed by generator. This mirrors the loader, which reads an
                    // evolution only inside a generator.
                    if (cutPlanes1DEvolutions != null && generator != null && cutPlanes1DEvolutions.TryGetValue(generator, out evolution1D))
                    {
                        writer.WriteStartElement("Planes1DEvolution");
                        serializePlanes1DEvolution(writer, evolution1D);
                        writer.WriteEndElement();
                    }

                    // Closes CutPlane after all optional children have been written.
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            // Clipping planes are stored as bare plane definitions, without annotations or
            // generators.
            List<PlaneDefinition> clippingPlanes = this.postProcessObject.GetCurrentClippingPlanes();
            // Without clipping planes no element is written, and the existing clipping planes are
            // kept on load.
            if (clippingPlanes != null && clippingPlanes.Count > 0)
            {
                writer.WriteStartElement("ClippingPlanes");
                foreach (PlaneDefinition plane in clippingPlanes)
                {
                    writer.WriteStartElement("ClippingPlane");
                    // The same plane writer as for cut planes is used, so the loader reads both
                    // with deserializePlaneDefinition.
                    serializePlaneDefinition(writer, plane);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            // Closes the View or Scene element opened at the start.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes attributes onto the element the caller has already opened. The set of point
        /// attributes depends on PlaneDefinitionType.
        /// </summary>
        private static void serializePlaneDefinition(XmlWriter writer, PlaneDefinition plane)
        {
            // The ID is written as an integer. The loader skips a plane element without it.
            writer.WriteAttributeString("ID", plane.ID.ToString());
            writer.WriteAttributeString("IsEnabled", plane.IsEnabled.ToString());
            writer.WriteAttributeString("IsValid", plane.IsValid.ToString());
            writer.WriteAttributeString("IsShown", plane.IsShown.ToString());
            // Written as the enum name. The loader parses it case-insensitively and picks the
            // two-vector reading path when the name is absent or unparsable.
            writer.WriteAttributeString("PlaneDefinitionType", plane.PlaneDefinitionType.ToString());

            // The two-vector form writes the point, normal origin and normal direction. Every
            // other type writes three points. The tangent and centre values follow for both forms.
            if (plane.PlaneDefinitionType == PlaneDefinitionTypes.ByTwoVectors)
            {
                writer.WriteAttributeString("PointOnPlaneX", XmlConvert.ToString(plane.PointOnPlaneX));
                writer.WriteAttributeString("PointOnPlaneY", XmlConvert.ToString(plane.PointOnPlaneY));
                writer.WriteAttributeString("PointOnPlaneZ", XmlConvert.ToString(plane.PointOnPlaneZ));

                writer.WriteAttributeString("NormalOriginX", XmlConvert.ToString(plane.NormalOriginX));
                writer.WriteAttributeString("NormalOriginY", XmlConvert.ToString(plane.NormalOriginY));
                writer.WriteAttributeString("NormalOriginZ", XmlConvert.ToString(plane.NormalOriginZ));

                writer.WriteAttributeString("NormalDirectionX", XmlConvert.ToString(plane.NormalDirectionX));
                writer.WriteAttributeString("NormalDirectionY", XmlConvert.ToString(plane.NormalDirectionY));
                writer.WriteAttributeString("NormalDirectionZ", XmlConvert.ToString(plane.NormalDirectionZ));
            }
            else
            {
                writer.WriteAttributeString("Point1X", XmlConvert.ToString(plane.Point1X));
                writer.WriteAttributeString("Point1Y", XmlConvert.ToString(plane.Point1Y));
                writer.WriteAttributeString("Point1Z", XmlConvert.ToString(plane.Point1Z));

                writer.WriteAttributeString("Point2X", XmlConvert.ToString(plane.Point2X));
                writer.WriteAttributeString("Point2Y", XmlConvert.ToString(plane.Point2Y));
                writer.WriteAttributeString("Point2Z", XmlConvert.ToString(plane.Point2Z));

                writer.WriteAttributeString("Point3X", XmlConvert.ToString(plane.Point3X));
                writer.WriteAttributeString("Point3Y", XmlConvert.ToString(plane.Point3Y));
                writer.WriteAttributeString("Point3Z", XmlConvert.ToString(plane.Point3Z));
            }

            // The tangent origin and direction are written for both definition types.
            writer.WriteAttributeString("TangentOriginX", XmlConvert.ToString(plane.TangentOriginX));
            writer.WriteAttributeString("TangentOriginY", XmlConvert.ToString(plane.TangentOriginY));
            writer.WriteAttributeString("TangentOriginZ", XmlConvert.ToString(plane.TangentOriginZ));

            writer.WriteAttributeString("TangentDirectionX", XmlConvert.ToString(plane.TangentDirectionX));
            writer.WriteAttributeString("TangentDirectionY", XmlConvert.ToString(plane.TangentDirectionY));
            writer.WriteAttributeString("TangentDirectionZ", XmlConvert.ToString(plane.TangentDirectionZ));

            // The undeformed centre comes before the deformed one. A reader without a deformed
            // centre copies this one.
            writer.WriteAttributeString("PlaneCenterX", XmlConvert.ToString(plane.PlaneCenterX));
            writer.WriteAttributeString("PlaneCenterY", XmlConvert.ToString(plane.PlaneCenterY));
            writer.WriteAttributeString("PlaneCenterZ", XmlConvert.ToString(plane.PlaneCenterZ));

            // The deformed centre is always written here, so the fallback in the loader is only
            // used for elements that lack it.
            writer.WriteAttributeString("DeformedPlaneCenterX", XmlConvert.ToString(plane.DeformedPlaneCenterX));
            writer.WriteAttributeString("DeformedPlaneCenterY", XmlConvert.ToString(plane.DeformedPlaneCenterY));
            writer.WriteAttributeString("DeformedPlaneCenterZ", XmlConvert.ToString(plane.DeformedPlaneCenterZ));
        }

        /// <summary>
        /// Writes the annotation attributes onto an element opened by the caller. The same writer
        /// serves cut-plane annotations and 1D-evolution annotations.
        /// </summary>
        private static void serializePlaneAnnotation(XmlWriter writer, PlaneAnnotation annotation)
        {
            // IsShown is written under that name. The loader first looks for IsShownAnnotation and
            // falls back to IsShown.
            writer.WriteAttributeString("IsEnabled", annotation.IsEnabled.ToString());
            writer.WriteAttributeString("IsShown", annotation.IsShown.ToString());

            // Force and moment values are written as doubles through XmlConvert.
            writer.WriteAttributeString("NormalForce", XmlConvert.ToString(annotation.NormalForce));
            writer.WriteAttributeString("ShearForceY", XmlConvert.ToString(annotation.ShearForceY));
            writer.WriteAttributeString("ShearForceZ", XmlConvert.ToString(annotation.ShearForceZ));

            writer.WriteAttributeString("MomentX", XmlConvert.ToString(annotation.MomentX));
            writer.WriteAttributeString("MomentY", XmlConvert.ToString(annotation.MomentY));
            writer.WriteAttributeString("MomentZ", XmlConvert.ToString(annotation.MomentZ));

            // Both legend coordinates are always written. On load, a missing one makes the
            // annotation recompute its legend position.
            writer.WriteAttributeString("LegendX", XmlConvert.ToString(annotation.LegendX));
            writer.WriteAttributeString("LegendY", XmlConvert.ToString(annotation.LegendY));
        }

        /// <summary>
        /// Writes the generator settings and its generated planes onto the PlanesGenerator element
        /// opened by the caller.
        /// </summary>
        private static void serializePlanesGenerator(XmlWriter writer, PlanesGenerator generator)
        {
            writer.WriteAttributeString("IsEnabled", generator.IsEnabled.ToString());
            writer.WriteAttributeString("IsValid", generator.IsValid.ToString());
            writer.WriteAttributeString("AreShownGeneratedPlanes", generator.AreShownGeneratedPlanes.ToString());
            // Read back with an (int) cast.
            writer.WriteAttributeString("PlanesToGenerate", generator.PlanesToGenerate.ToString());
            // The loader reads this flag before the coordinates, because it decides which
            // coordinate set follows.
            writer.WriteAttributeString("GenerateOverWholeModel", generator.GenerateOverWholeModel.ToString());

            // Only one coordinate set is written, chosen by GenerateOverWholeModel. The loader
            // reads the same flag first to know which set to expect.
            if (generator.GenerateOverWholeModel)
            {
                writer.WriteAttributeString("GenerateDirectionX", XmlConvert.ToString(generator.GenerateDirectionX));
                writer.WriteAttributeString("GenerateDirectionY", XmlConvert.ToString(generator.GenerateDirectionY));
                writer.WriteAttributeString("GenerateDirectionZ", XmlConvert.ToString(generator.GenerateDirectionZ));
            }
            else
            {
                writer.WriteAttributeString("GenerateStartX", XmlConvert.ToString(generator.GenerateStartX));
                writer.WriteAttributeString("GenerateStartY", XmlConvert.ToString(generator.GenerateStartY));
                writer.WriteAttributeString("GenerateStartZ", XmlConvert.ToString(generator.GenerateStartZ));

                writer.WriteAttributeString("GenerateEndX", XmlConvert.ToString(generator.GenerateEndX));
                writer.WriteAttributeString("GenerateEndY", XmlConvert.ToString(generator.GenerateEndY));
                writer.WriteAttributeString("GenerateEndZ", XmlConvert.ToString(generator.GenerateEndZ));
            }

            // GeneratedPlanes is written even when the list is empty. The loader then adds no
            // planes.
            writer.WriteStartElement("GeneratedPlanes");

            // Generated planes are written in list order. The evolution annotations are later
            // matched to them by that position.
            foreach (PlaneDefinition generatedPlane in generator.GeneratedPlanes)
            {
                writer.WriteStartElement("GeneratedPlane");
                serializePlaneDefinition(writer, generatedPlane);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the evolution flags, then its quantities, then its per-plane annotations, each in
        /// list order.
        /// </summary>
        private static void serializePlanes1DEvolution(XmlWriter writer, Planes1DEvolution evolution1D)
        {
            writer.WriteAttributeString("IsEnabled", evolution1D.IsEnabled.ToString());
            writer.WriteAttributeString("IsShown", evolution1D.IsShown.ToString());
            writer.WriteAttributeString("IncludeReferencePlane", evolution1D.IncludeReferencePlane.ToString());

            // Quantities are written in list order. The loader replaces the evolution's default
            // quantities position by position.
            writer.WriteStartElement("Quantities");

            foreach (IntegratedQuantityOnCutPlane quantity in evolution1D.Quantities)
            {
                writer.WriteStartElement("Quantity");
                serializePlaneQuantity(writer, quantity);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();

            // The annotations are written in list order. The loader maps the first ones to the
            // generated planes and the next one to the reference plane, and drops all of them when
            // their count does not match.
            writer.WriteStartElement("Evolution1DAnnotations");

            foreach (PlaneAnnotation annotation in evolution1D.PlaneAnnotations)
            {
                writer.WriteStartElement("Evolution1DAnnotation");
                serializePlaneAnnotation(writer, annotation);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one quantity's enum name, enabled flag and colour channels.
        /// </summary>
        private static void serializePlaneQuantity(XmlWriter writer, IntegratedQuantityOnCutPlane quantity)
        {
            // The enum name is parsed back case-insensitively. When Name is absent, NormalForce is
            // assumed.
            writer.WriteAttributeString("Name", quantity.Quantity.ToString());
            writer.WriteAttributeString("IsEnabled", quantity.IsEnabled.ToString());
            // The colour channels are written as doubles. A missing channel becomes 0 on load.
            writer.WriteAttributeString("Red", XmlConvert.ToString(quantity.Red));
            writer.WriteAttributeString("Green", XmlConvert.ToString(quantity.Green));
            writer.WriteAttributeString("Blue", XmlConvert.ToString(quantity.Blue));
        }

        /// <summary>
        /// Reads only the Title attribute and changes no state of the scene, so it can be used
        /// before the post-process object exists.
        /// </summary>
        public string DeserializeOnlyTitleFrom(XElement sceneElement)
        {
            if (sceneElement == null)
            {
                return null;
            }

            // The title is read without any other side effect. A failure is swallowed and reported
            // as null, the same as a missing title.
            try
            {
                XAttribute attribute = null;
                attribute = sceneElement.Attribute("Title");
                if (attribute != null)
                {
                    // The string cast returns the attribute's text as written.
                    return (string)attribute;
                }
            }
            catch (Exception)
            {
            }

            // Reached when the element has no Title or the read failed.
            return null;
        }

        /// <summary>
        /// Applies a saved Scene or View element to this scene and its post-process object.
        /// Sections are read in a fixed order, and each attribute is applied only when present, so
        /// values absent from the file keep their current state.
        /// </summary>
        public void DeserializeFrom(XElement sceneElement, SceneView sceneView)
        {
            // Nothing can be applied before the post-process object exists, so loading is a no-op
            // until Draw has created it.
            if (sceneElement == null || postProcessObject == null)
            {
                return;
            }

            // Any failure stops the load at that point. Everything applied before the failing
            // attribute stays in effect, and the user only sees a warning.
            try
            {
                // One variable is reused for every attribute lookup in this method.
                XAttribute attribute = null;
                attribute = sceneElement.Attribute("Title");
                if (attribute != null && sceneView != null)
                {
                    // Title and IsDefault go onto the view object, not onto this scene, and are
                    // ignored when loading a plain Scene element.
                    sceneView.Title = (string)attribute;
                }

                attribute = sceneElement.Attribute("IsDefault");
                if (attribute != null && sceneView != null)
                {
                    sceneView.IsDefault = (bool)attribute;
                }

                // A missing VersionId counts as 0, which selects the older GeneralProperties
                // layout for the plane settings.
                int versionId = 0;
                attribute = sceneElement.Attribute("VersionId");
                if (attribute != null)
                {
                    // A non-integer VersionId throws. The general catch then reports the file as
                    // invalid, and nothing after this point is applied.
                    versionId = (int)attribute;
                }

                // The guid is restored only for a scene element. Saved views never carry one, so
                // applying a view keeps the window's identity.
                if (sceneView == null)
                {
                    attribute = sceneElement.Attribute("Guid");
                    Guid value;
                    // TryParseExact with "N" accepts only the 32-digit form produced by
                    // GetGuidString. Any other text leaves the freshly generated guid in place.
                    if (attribute != null && Guid.TryParseExact((string)attribute, "N", out value))
                    {
                        this.guid = value;
                    }
                }

                attribute = sceneElement.Attribute("CurrentActivityIndex");
                if (attribute != null)
                {
                    // -1 stays in place when sceneView is non-null but cannot import activities,
                    // and the range check below then skips it.
                    int index = -1;
                    // For a view that cannot import activities, the index stays -1. The range
                    // check below then skips it, and the current activity is left unchanged.
                    if (sceneView != null && sceneView.CanImportActivities)
                    {
                        // When a view is imported into a project whose activity list differs, the
                        // stored index is shifted. The file's own default activities are
                        // subtracted and the activities that already existed are added. For
                        // example, a stored index of 5, 4 default activities and 10 previous
                        // activities gives index 11.
                        index = (int)attribute - sceneView.DefaultActivities + sceneView.PreviousTotalActivities;
                    }
                    else if (sceneView == null)
                    {
                        // A Scene element uses the stored index directly, because it was written
                        // against this project's own activity list.
                        index = (int)attribute;
                    }

                    // An index outside the project's activity list is ignored. This covers a
                    // negative result of the remapping above.
                    if (index >= 0 && index < Analysis.Current.ParentProject.Activities.Count)
                    {
                        // The activity is taken from the project list by the checked index.
                        this.CurrentActivity = Analysis.Current.ParentProject.Activities[index];
                        // The activity is made visible on the object right away, so later settings
                        // in this load act on the restored visibility.
                        ActivityControlViewModel.SetVisibleActivity(this.CurrentActivity, postProcessObject, this);
                    }
                }

                attribute = sceneElement.Attribute("DrawFullModelOutline");
                if (attribute != null)
                {
                    // Read from the top level of the element, where Serialize writes it.
                    postProcessObject.DrawFullModelOutline = (bool)attribute;
                }

                attribute = sceneElement.Attribute("ViewStyle");
                ModelViewStyle conversionResult;
                // The parse is case-insensitive. An unknown style name keeps the current style.
                if (attribute != null && Enum.TryParse<ModelViewStyle>((string)attribute, true, out conversionResult))
                {
                    postProcessObject.SetModelViewStyle(conversionResult);
                }

                attribute = sceneElement.Attribute("LightPosition");
                if (attribute != null)
                {
                    // Missing or malformed light text leaves the current light position.
                    DeserializeLightPositionFromString((string)attribute, ref this.lightPosition);
                }

                if (sceneView != null)
                {
                    // The Groups element is read only for views. A Groups element in a Scene
                    // element is ignored.
                    XElement groupsElement = sceneElement.Element("Groups");
                    if (groupsElement != null)
                    {
                        // Groups start empty so that only the flags present and true in the file
                        // end up set.
                        sceneView.CheckedGroups = 0;

                        // Each attribute adds its flag only when it is present and true, so a
                        // written False also leaves the group unchecked.
                        attribute = groupsElement.Attribute("General");
                        if (attribute != null && (bool)attribute)
                        {
                            sceneView.CheckedGroups |= SceneViewGroups.General;
                        }
                        attribute = groupsElement.Attribute("Camera");
                        if (attribute != null && (bool)attribute)
                        {
                            sceneView.CheckedGroups |= SceneViewGroups.Camera;
                        }
                        attribute = groupsElement.Attribute("ViewStyle");
                        if (attribute != null && (bool)attribute)
                        {
                            sceneView.CheckedGroups |= SceneViewGroups.ViewStyle;
                        }
                        attribute = groupsElement.Attribute("Deformations");
                        if (attribute != null && (bool)attribute)
                        {
                            sceneView.CheckedGroups |= SceneViewGroups.Deformations;
                        }
                        attribute = groupsElement.Attribute("Cracks");
                        if (attribute != null && (bool)attribute)
                        {
                            sceneView.CheckedGroups |= SceneViewGroups.Cracks;
                        }
                        attribute = groupsElement.Attribute("Results");
                        if (attribute != null && (bool)attribute)
                        {
                            sceneView.CheckedGroups |= SceneViewGroups.Results;
                        }
                        attribute = groupsElement.Attribute("ColorScale");
                        if (attribute != null && (bool)attribute)
                        {
                            sceneView.CheckedGroups |= SceneViewGroups.ColorScales;
                        }
                        attribute = groupsElement.Attribute("Activities");
                        if (attribute != null && (bool)attribute)
                        {
                            sceneView.CheckedGroups |= SceneViewGroups.Activities;
                        }
                        attribute = groupsElement.Attribute("Cuts");
                        if (attribute != null && (bool)attribute)
                        {
                            sceneView.CheckedGroups |= SceneViewGroups.Cuts;
                        }
                        attribute = groupsElement.Attribute("ValueLimit");
                        if (attribute != null && (bool)attribute)
                        {
                            sceneView.CheckedGroups |= SceneViewGroups.ValueLimit;
                        }
                        attribute = groupsElement.Attribute("Clipping");
                        if (attribute != null && (bool)attribute)
                        {
                            sceneView.CheckedGroups |= SceneViewGroups.Clipping;
                        }
                        attribute = groupsElement.Attribute("Selections");
                        if (attribute != null && (bool)attribute)
                        {
                            sceneView.CheckedGroups |= SceneViewGroups.Selections;
                        }
                    }
                }

                // The camera is restored before the display settings. Each of its four attributes
                // is optional.
                XElement cameraElement = sceneElement.Element("Camera");
                if (cameraElement != null)
                {
                    attribute = cameraElement.Attribute("RotationMatrix");
                    if (attribute != null)
                    {
                        // The rotation is restored as text in the arcball's own format, written by
                        // SerializeToString.
                        this.arcBall.DeserializeFromString((string)attribute);
                    }
                    attribute = cameraElement.Attribute("ZoomInFrameMatrix");
                    if (attribute != null)
                    {
                        double[] matrix;
                        // The out value is null unless exactly 16 numbers parse.
                        DeserializeZoomInFrameMatrixFromString((string)attribute, out matrix);
                        // A malformed matrix is passed on as null.
                        postProcessObject.SetZoomInFrameMatrix(matrix);
                    }
                    attribute = cameraElement.Attribute("HorizontalScrollPosition");
                    if (attribute != null)
                    {
                        // The scroll positions are parsed by the (double) cast, which throws on
                        // malformed text and ends the load.
                        postProcessObject.HorizontalScrollPosition = (double)attribute;
                    }
                    attribute = cameraElement.Attribute("VerticalScrollPosition");
                    if (attribute != null)
                    {
                        postProcessObject.VerticalScrollPosition = (double)attribute;
                    }
                }

                // Deformations are applied before the result data, so the deformation data type is
                // in place when the results are displayed.
                XElement deformationsElement = sceneElement.Element("Deformations");
                if (deformationsElement != null)
                {
                    attribute = deformationsElement.Attribute("Show");
                    if (attribute != null)
                    {
                        // An explicit False hides the deformed model and skips every other
                        // deformation attribute.
                        this.postProcessObject.DrawDeformedModel = (bool)attribute;
                    }
                    else
                    {
                        // A Deformations element without Show turns the deformed model on.
                        this.postProcessObject.DrawDeformedModel = true;
                    }


                    // The deformation details are applied only when the deformed model is shown.
                    // When it is hidden, the stored scale, style and data type are skipped.
                    if (this.postProcessObject.DrawDeformedModel)
                    {
                        // The relative-scale flag is read before the scale value, which is applied
                        // after it.
                        attribute = deformationsElement.Attribute("UseRelativeDeformationsScale");
                        if (attribute != null)
                        {
                            this.postProcessObject.UseRelativeDeformationsScale = (bool)attribute;
                        }
                        attribute = deformationsElement.Attribute("DeformationsScale");
                        if (attribute != null)
                        {
                            this.postProcessObject.DeformationsScale = (double)attribute;
                        }
                        attribute = deformationsElement.Attribute("UndeformedModelStyle");
                        ModelViewStyle undeformedStyle;
                        if (attribute != null && Enum.TryParse<ModelViewStyle>((string)attribute, true, out undeformedStyle))
                        {
                            postProcessObject.SetUndeformedModelStyle(undeformedStyle);
                        }
                        attribute = deformationsElement.Attribute("DeformationsDataType");
                        if (attribute != null)
                        {
                            // The data type string is passed through unchanged, whatever it
                            // contains.
                            this.postProcessObject.SetDeformationsDataType((string)attribute);
                        }
                    }
                }

                // Crack settings are read independently, and each one is kept when absent.
                XElement cracksElement = sceneElement.Element("Cracks");
                if (cracksElement != null)
                {
                    attribute = cracksElement.Attribute("CracksStyle");
                    CracksDrawingStyle style;
                    if (attribute != null && Enum.TryParse<CracksDrawingStyle>((string)attribute, true, out style))
                    {
                        postProcessObject.CracksStyle = style;
                    }
                    attribute = cracksElement.Attribute("MaxCracksLevel");
                    if (attribute != null)
                    {
                        // A non-integer level throws and stops the load.
                        postProcessObject.MaxCracksLevel = (int)attribute;
                    }
                    attribute = cracksElement.Attribute("MinCracksWidth");
                    if (attribute != null)
                    {
                        postProcessObject.MinCracksWidth = (double)attribute;
                    }
                    attribute = cracksElement.Attribute("UseAutoCrackWidthMultiplier");
                    if (attribute != null)
                    {
                        postProcessObject.UseAutoCrackWidthMultiplier = (bool)attribute;
                    }
                    attribute = cracksElement.Attribute("CracksWidthMultiplier");
                    if (attribute != null)
                    {
                        postProcessObject.CracksWidthMultiplier = (double)attribute;
                    }
                }

                // The scalar result is restored into the Saved dictionaries first and then
                // displayed, so the scene's record matches what is shown.
                XElement scalarDataElement = sceneElement.Element("ScalarData");
                if (scalarDataElement != null)
                {
                    attribute = scalarDataElement.Attribute("Show");
                    if (attribute != null)
                    {
                        // An explicit False hides the scalar result, and its legend and IsoAreas
                        // flag are then not read.
                        this.SavedShowData[ResultType.Scalar] = (bool)attribute;
                    }
                    else
                    {
                        // A ScalarData element without Show means the scalar result is displayed.
                        // Evolution1D does the same, while Vector and Tensor default to hidden.
                        this.SavedShowData[ResultType.Scalar] = true;
                    }

                    attribute = scalarDataElement.Attribute("Location");
                    DataLocation location;
                    // An unparsable location keeps the location already stored for this type.
                    if (attribute != null && Enum.TryParse<DataLocation>((string)attribute, true, out location))
                    {
                        SavedDataLocation[ResultType.Scalar] = location;
                    }

                    attribute = scalarDataElement.Attribute("DataType");
                    if (attribute != null)
                    {
                        // The data type is stored even when the result is hidden, so a later
                        // Serialize writes it back unchanged.
                        this.SavedDataType[ResultType.Scalar] = (string)attribute;
                    }

                    attribute = scalarDataElement.Attribute("DataItemIndex");
                    if (attribute != null)
                    {
                        // The item index is stored regardless of Show and used by
                        // DisplayResultData below.
                        this.SavedDataItemIndex[ResultType.Scalar] = (int)attribute;
                    }

                    // IsoAreas for scalars is read only when the scalar result is shown.
                    // Evolution1D, vector and tensor data are displayed only under the same Show
                    // rule.
                    if (this.SavedShowData[ResultType.Scalar])
                    {
                        // The legend is built from the data type alone through the string
                        // converter. In ApplySceneView and ProcessUnavailableDisplayedResults it
                        // is built from type, location and item index.
                        string legend = AtenaStudio.UserInterface.StringToNicerStringConverter.Instance.Convert(this.SavedDataType[ResultType.Scalar]);
                        // The scalar data is displayed from the values now held in the Saved
                        // dictionaries.
                        postProcessObject.DisplayResultData(ResultType.Scalar, this.SavedDataType[ResultType.Scalar], this.SavedDataItemIndex[ResultType.Scalar], this.SavedDataLocation[ResultType.Scalar]);
                        postProcessObject.SetResultLegendValueString(ResultType.Scalar, legend);

                        attribute = scalarDataElement.Attribute("DrawIsoAreas");
                        if (attribute != null)
                        {
                            this.postProcessObject.ScalarDrawIsoAreas = (bool)attribute;
                        }
                    }
                }

                // Evolution data follows the scalar pattern: Show defaults to true, and display
                // and legend are set only when shown.
                XElement evolution1DDataElement = sceneElement.Element("Evolution1DData");
                if (evolution1DDataElement != null)
                {
                    attribute = evolution1DDataElement.Attribute("Show");
                    if (attribute != null)
                    {
                        this.SavedShowData[ResultType.Evolution] = (bool)attribute;
                    }
                    else
                    {
                        // Like ScalarData, an Evolution1DData element without Show displays the
                        // result.
                        this.SavedShowData[ResultType.Evolution] = true;
                    }

                    attribute = evolution1DDataElement.Attribute("Location");
                    DataLocation location;
                    if (attribute != null && Enum.TryParse<DataLocation>((string)attribute, true, out location))
                    {
                        SavedDataLocation[ResultType.Evolution] = location;
                    }

                    attribute = evolution1DDataElement.Attribute("DataType");
                    if (attribute != null)
                    {
                        this.SavedDataType[ResultType.Evolution] = (string)attribute;
                    }

                    attribute = evolution1DDataElement.Attribute("DataItemIndex");
                    if (attribute != null)
                    {
                        this.SavedDataItemIndex[ResultType.Evolution] = (int)attribute;
                    }

                    if (this.SavedShowData[ResultType.Evolution])
                    {
                        // Displayed with the stored item index, like the scalar result.
                        postProcessObject.DisplayResultData(ResultType.Evolution, this.SavedDataType[ResultType.Evolution], this.SavedDataItemIndex[ResultType.Evolution], this.SavedDataLocation[ResultType.Evolution]);
                        string legend = AtenaStudio.UserInterface.StringToNicerStringConverter.Instance.Convert(this.SavedDataType[ResultType.Evolution]);
                        postProcessObject.SetResultLegendValueString(ResultType.Evolution, legend);
                    }
                }

                // Vector data defaults to hidden when Show is absent and has no stored item index.
                XElement vectorDataElement = sceneElement.Element("VectorData");
                if (vectorDataElement != null)
                {
                    attribute = vectorDataElement.Attribute("Show");
                    if (attribute != null)
                    {
                        this.SavedShowData[ResultType.Vector] = (bool)attribute;
                    }
                    else
                    {
                        // An absent Show hides the vector result, unlike the scalar and evolution
                        // data.
                        this.SavedShowData[ResultType.Vector] = false;
                    }

                    attribute = vectorDataElement.Attribute("Location");
                    DataLocation location;
                    if (attribute != null && Enum.TryParse<DataLocation>((string)attribute, true, out location))
                    {
                        SavedDataLocation[ResultType.Vector] = location;
                    }

                    attribute = vectorDataElement.Attribute("DataType");
                    if (attribute != null)
                    {
                        this.SavedDataType[ResultType.Vector] = (string)attribute;
                    }

                    attribute = vectorDataElement.Attribute("DrawIsoAreas");
                    if (attribute != null)
                    {
                        // The vector IsoAreas flag is applied before the Show check, so it takes
                        // effect even when vectors stay hidden.
                        this.postProcessObject.VectorDrawIsoAreas = (bool)attribute;
                    }

                    if (this.SavedShowData[ResultType.Vector])
                    {
                        // Vectors and tensors are displayed with item index -1, because no
                        // DataItemIndex is stored for them.
                        postProcessObject.DisplayResultData(ResultType.Vector, this.SavedDataType[ResultType.Vector], -1, this.SavedDataLocation[ResultType.Vector]);
                        string legend = AtenaStudio.UserInterface.StringToNicerStringConverter.Instance.Convert(this.SavedDataType[ResultType.Vector]);
                        postProcessObject.SetResultLegendValueString(ResultType.Vector, legend);
                    }
                }

                // Tensor data is read the same way as vector data.
                XElement tensorDataElement = sceneElement.Element("TensorData");
                if (tensorDataElement != null)
                {
                    attribute = tensorDataElement.Attribute("Show");
                    if (attribute != null)
                    {
                        this.SavedShowData[ResultType.Tensor] = (bool)attribute;
                    }
                    else
                    {
                        // As with vectors, an absent Show leaves tensors hidden.
                        this.SavedShowData[ResultType.Tensor] = false;
                    }

                    attribute = tensorDataElement.Attribute("Location");
                    DataLocation location;
                    if (attribute != null && Enum.TryParse<DataLocation>((string)attribute, true, out location))
                    {
                        SavedDataLocation[ResultType.Tensor] = location;
                    }

                    attribute = tensorDataElement.Attribute("DataType");
                    if (attribute != null)
                    {
                        this.SavedDataType[ResultType.Tensor] = (string)attribute;
                    }

                    attribute = tensorDataElement.Attribute("DrawIsoAreas");
                    if (attribute != null)
                    {
                        // Read before the colour scales, which take this flag as input.
                        this.postProcessObject.TensorDrawIsoAreas = (bool)attribute;
                    }

                    if (this.SavedShowData[ResultType.Tensor])
                    {
                        postProcessObject.DisplayResultData(ResultType.Tensor, this.SavedDataType[ResultType.Tensor], -1, this.SavedDataLocation[ResultType.Tensor]);
                        string legend = AtenaStudio.UserInterface.StringToNicerStringConverter.Instance.Convert(this.SavedDataType[ResultType.Tensor]);
                        postProcessObject.SetResultLegendValueString(ResultType.Tensor, legend);
                    }
                }

                // General settings are applied to the post-process object, except the background
                // image settings, which go to this scene's own properties.
                XElement generalPropertiesElement = sceneElement.Element("GeneralProperties");
                if (generalPropertiesElement != null)
                {
                    attribute = generalPropertiesElement.Attribute("InvertBackgroundColor");
                    if (attribute != null)
                    {
                        // The inverted-background flag also decides which clear colours Draw uses.
                        this.postProcessObject.InvertBackgroundColor = (bool)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("ShowBackgroundTexture");
                    if (attribute != null)
                    {
                        // These setters raise the texture-rebuild flag when their values change,
                        // so the loaded background is picked up by the next Draw.
                        this.ShowBackgroundTexture = (bool)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("BackgroundTexturePath");
                    if (attribute != null)
                    {
                        // The path setter compares the text, so loading the same path keeps the
                        // current texture.
                        this.BackgroundTexturePath = (String)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("KeepAspectRatioOfBackgroundTexture");
                    if (attribute != null)
                    {
                        // Aspect fitting is recomputed on each Draw, so no reload is needed.
                        this.KeepAspectRatioOfBackgroundTexture = (bool)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("BackgroundTextureTransparency");
                    if (attribute != null)
                    {
                        // A transparency of 1 or more loads the texture, but Draw then never shows
                        // it.
                        this.BackgroundTextureTransparency = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("Show1dBeamsAnd2dShellsAs3dObjects");
                    if (attribute != null)
                    {
                        // Show1dBeamsAnd2dShellsAs3dObjects is read back as an int.
                        this.postProcessObject.Show1dBeamsAnd2dShellsAs3dObjects = (int)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("DrawLegend");
                    if (attribute != null)
                    {
                        // The legend settings are plain bool assignments.
                        this.postProcessObject.DrawLegend = (bool)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("IsLegendVertical");
                    if (attribute != null)
                    {
                        this.postProcessObject.IsLegendVertical = (bool)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("ShowAxes");
                    if (attribute != null)
                    {
                        this.postProcessObject.ShowAxes = (bool)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("ShowAxisCross");
                    if (attribute != null)
                    {
                        this.postProcessObject.ShowAxisCross = (bool)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("ShowAxisCrossInRight");
                    if (attribute != null)
                    {
                        this.postProcessObject.ShowAxisCrossInRight = (bool)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("ShowHiddenFaces");
                    if (attribute != null)
                    {
                        this.postProcessObject.ShowHiddenFaces = (bool)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("FontSize");
                    if (attribute != null)
                    {
                        // Read with an (int) cast. Malformed text throws and stops the load.
                        this.postProcessObject.FontSize = (int)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("LineWidth");
                    if (attribute != null)
                    {
                        // Line widths are read back as floats.
                        this.postProcessObject.LineWidth = (float)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("LineWidth1DElements");
                    if (attribute != null)
                    {
                        this.postProcessObject.LineWidth1DElements = (float)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("QuadraticsSize");
                    if (attribute != null)
                    {
                        // Read with an (int) cast.
                        this.postProcessObject.QuadraticsSize = (int)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("ShowInactiveElements");
                    if (attribute != null)
                    {
                        this.postProcessObject.ShowInactiveElements = (bool)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("ShowGCodePath");
                    if (attribute != null)
                    {
                        this.postProcessObject.ShowGCodePath = (bool)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("SelectMethod");
                    SelectMethods conversionResult2;
                    // This parse is case-sensitive, unlike the other enum parses here.
                    if (attribute != null && Enum.TryParse<SelectMethods>((string)attribute, out conversionResult2))
                    {
                        // The select method is assigned only when the stored name parses.
                        this.postProcessObject.SelectMethod = conversionResult2;
                    }

                    // The displacement axis is pushed to the post-process object here with the
                    // values it already holds. It is pushed again after Evolution1DProperties may
                    // have replaced the manual axis.
                    this.postProcessObject.SetEvolution1DDisplacementAxisIntoPostProcessObject();

                    attribute = generalPropertiesElement.Attribute("IsEnabledFaceTransparency");
                    if (attribute != null)
                    {
                        // Face transparency is nullable, so the attribute is cast through bool?.
                        this.postProcessObject.IsEnabledFaceTransparency = (bool?)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("FaceTransparencyLevel");
                    if (attribute != null)
                    {
                        this.postProcessObject.FaceTransparencyLevel = (float)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("ShowHiddenSymbols");
                    if (attribute != null)
                    {
                        this.postProcessObject.ShowHiddenSymbols = (bool)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("UseVBO");
                    if (attribute != null)
                    {
                        // Present only in files written where VBOs were usable.
                        this.postProcessObject.UseVBO = (bool)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("MaxCachedOutputItemsCount");
                    if (attribute != null)
                    {
                        // Read with an (int) cast.
                        this.postProcessObject.MaxCachedOutputItemsCount = (int)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("RedrawMode");
                    StructureWindowRedrawMode mode;
                    if (attribute != null && Enum.TryParse<StructureWindowRedrawMode>((string)attribute, true, out mode))
                    {
                        // An unknown redraw mode name keeps the current mode.
                        this.RedrawMode = mode;
                    }
                    attribute = generalPropertiesElement.Attribute("CrackOutlineRed");
                    if (attribute != null)
                    {
                        // The colour channels are read as doubles, one attribute each, and each
                        // one is kept when absent.
                        this.postProcessObject.CrackOutlineRed = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("CrackOutlineGreen");
                    if (attribute != null)
                    {
                        this.postProcessObject.CrackOutlineGreen = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("CrackOutlineBlue");
                    if (attribute != null)
                    {
                        this.postProcessObject.CrackOutlineBlue = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("CrackOutlineAlpha");
                    if (attribute != null)
                    {
                        this.postProcessObject.CrackOutlineAlpha = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("CrackSurfaceRed");
                    if (attribute != null)
                    {
                        this.postProcessObject.CrackSurfaceRed = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("CrackSurfaceGreen");
                    if (attribute != null)
                    {
                        this.postProcessObject.CrackSurfaceGreen = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("CrackSurfaceBlue");
                    if (attribute != null)
                    {
                        this.postProcessObject.CrackSurfaceBlue = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("CrackSurfaceAlpha");
                    if (attribute != null)
                    {
                        this.postProcessObject.CrackSurfaceAlpha = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("CrackInIPsRed");
                    if (attribute != null)
                    {
                        this.postProcessObject.CrackInIPsRed = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("CrackInIPsGreen");
                    if (attribute != null)
                    {
                        this.postProcessObject.CrackInIPsGreen = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("CrackInIPsBlue");
                    if (attribute != null)
                    {
                        this.postProcessObject.CrackInIPsBlue = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("CrackInIPsAlpha");
                    if (attribute != null)
                    {
                        this.postProcessObject.CrackInIPsAlpha = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("LegendBackgroundRed");
                    if (attribute != null)
                    {
                        // The legend background channels follow the same per-attribute rule.
                        this.postProcessObject.LegendBackgroundRed = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("LegendBackgroundGreen");
                    if (attribute != null)
                    {
                        this.postProcessObject.LegendBackgroundGreen = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("LegendBackgroundBlue");
                    if (attribute != null)
                    {
                        this.postProcessObject.LegendBackgroundBlue = (double)attribute;
                    }
                    attribute = generalPropertiesElement.Attribute("LegendBackgroundAlpha");
                    if (attribute != null)
                    {
                        this.postProcessObject.LegendBackgroundAlpha = (double)attribute;
                    }

                    // Files with VersionId below 1 kept the cut-plane view style and plane deltas
                    // in GeneralProperties. Newer files keep them in PlanesProperties, which is
                    // read only when versionId > 0. A given file therefore supplies these values
                    // from exactly one place.
                    if (versionId < 1)
                    {
                        // This block reads the same six values that PlanesProperties carries in
                        // newer files.
                        attribute = generalPropertiesElement.Attribute("CutPlaneViewStyle");
                        CutPlaneViewStyles cutPlaneViewStyle;
                        if (attribute != null && Enum.TryParse<CutPlaneViewStyles>((string)attribute, true, out cutPlaneViewStyle))
                        {
                            // The view style is applied only when the stored name parses
                            // case-insensitively.
                            postProcessObject.CutPlaneViewStyle = cutPlaneViewStyle;
                        }

                        attribute = generalPropertiesElement.Attribute("UseRelativePlanesDelta");
                        if (attribute != null)
                        {
                            // The relative flag and the three absolute deltas are applied
                            // independently of each other.
                            postProcessObject.UseRelativePlanesDelta = (bool)attribute;
                        }
                        attribute = generalPropertiesElement.Attribute("RelativePlanesDelta");
                        if (attribute != null)
                        {
                            postProcessObject.RelativePlanesDelta = (double)attribute;
                        }
                        attribute = generalPropertiesElement.Attribute("AbsolutePlanesDeltaX");
                        if (attribute != null)
                        {
                            postProcessObject.AbsolutePlanesDeltaX = (double)attribute;
                        }
                        attribute = generalPropertiesElement.Attribute("AbsolutePlanesDeltaY");
                        if (attribute != null)
                        {
                            postProcessObject.AbsolutePlanesDeltaY = (double)attribute;
                        }
                        attribute = generalPropertiesElement.Attribute("AbsolutePlanesDeltaZ");
                        if (attribute != null)
                        {
                            postProcessObject.AbsolutePlanesDeltaZ = (double)attribute;
                        }
                    }
                }

                // Evolution display settings. The manual axis is read here and pushed into the
                // object once all three components are set.
                XElement evolution1DPropertiesElement = sceneElement.Element("Evolution1DProperties");
                if (evolution1DPropertiesElement != null)
                {
                    attribute = evolution1DPropertiesElement.Attribute("Scale");
                    if (attribute != null)
                    {
                        // The scale is read as a double.
                        this.postProcessObject.Evolution1DScale = (double)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("ShowLabels");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolution1DShowLabels = (bool)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("ShowGuidingLines");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolution1DShowGuidingLines = (bool)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("DrawArea");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolution1DDrawArea = (bool)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("LineWidth");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolution1DLineWidth = (float)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("UseAutoAxis");
                    if (attribute != null)
                    {
                        // The auto-axis flag is applied before the manual components.
                        this.postProcessObject.Evolution1DUseAutoDisplacementAxis = (bool)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("ManualAxisX");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolution1DDisplacementAxisX = (double)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("ManualAxisY");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolution1DDisplacementAxisY = (double)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("ManualAxisZ");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolution1DDisplacementAxisZ = (double)attribute;
                    }
                    // This must follow the three manual axis components so that the newly read
                    // axis is the one applied.
                    this.postProcessObject.SetEvolution1DDisplacementAxisIntoPostProcessObject();                    
                    attribute = evolution1DPropertiesElement.Attribute("PossitiveRed");
                    if (attribute != null)
                    {
                        // The above and below colours are read as floats, one channel per
                        // attribute.
                        this.postProcessObject.Evolution1DAboveRed = (float)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("PossitiveGreen");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolution1DAboveGreen = (float)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("PossitiveBlue");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolution1DAboveBlue = (float)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("NegativeRed");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolution1DBelowRed = (float)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("NegativeGreen");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolution1DBelowGreen = (float)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("NegativeBlue");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolution1DBelowBlue = (float)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("ValueFormat");
                    if (attribute != null)
                    {
                        // Format and precision are read with (int) casts.
                        this.postProcessObject.Evolution1DValueFormat = (int)attribute;
                    }
                    attribute = evolution1DPropertiesElement.Attribute("ValuePrecision");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolution1DValuePrecision = (int)attribute;
                    }
                }

                // Vector settings are applied as found. The single colour is decoded from its WPF
                // text form.
                XElement vectorPropertiesElement = sceneElement.Element("VectorProperties");
                if (vectorPropertiesElement != null)
                {
                    attribute = vectorPropertiesElement.Attribute("LineWidth");
                    if (attribute != null)
                    {
                        // Read as a float.
                        this.postProcessObject.VectorLineWidth = (float)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("UseOnlyOneColor");
                    if (attribute != null)
                    {
                        // The single-colour flag and the colour itself are applied independently.
                        this.postProcessObject.VectorUseOnlyOneColor = (bool)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("Color");
                    if (attribute != null)
                    {
                        // ColorConverter parses the "#AARRGGBB" text written by Serialize. Each
                        // byte is turned back into a 0–1 fraction by dividing by 255.
                        var color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString((string)attribute);

                        // Each byte becomes a fraction. For example, a stored byte of 127 becomes
                        // 127 / 255 ≈ 0.498 and 255 becomes 1.
                        this.postProcessObject.VectorMonoAlpha = color.A / 255f;
                        this.postProcessObject.VectorMonoRed = color.R / 255f;
                        this.postProcessObject.VectorMonoGreen = color.G / 255f;
                        this.postProcessObject.VectorMonoBlue = color.B / 255f;
                    }

                    attribute = vectorPropertiesElement.Attribute("ShowAllVectors");
                    if (attribute != null)
                    {
                        // The show-all flag is applied before the range values that follow.
                        this.postProcessObject.VectorShowAllVectors = (bool)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("ShowVectorsMin");
                    if (attribute != null)
                    {
                        this.postProcessObject.VectorShowVectorsMin = (float)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("ShowVectorsMax");
                    if (attribute != null)
                    {
                        this.postProcessObject.VectorShowVectorsMax = (float)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("ShowVectorsInverse");
                    if (attribute != null)
                    {
                        this.postProcessObject.VectorShowVectorsInverse = (bool)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("LengthScale");
                    if (attribute != null)
                    {
                        // The scales are read as floats.
                        this.postProcessObject.VectorLengthScale = (float)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("ArrowScale");
                    if (attribute != null)
                    {
                        this.postProcessObject.VectorArrowScale = (float)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("ShowLabels");
                    if (attribute != null)
                    {
                        this.postProcessObject.VectorShowLabels = (bool)attribute;
                    }

                    // The value-range settings are read like the vector range settings above.
                    attribute = vectorPropertiesElement.Attribute("ShowValuesRange");
                    if (attribute != null)
                    {
                        this.postProcessObject.VectorShowValuesRange = (bool)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("ShowAllValues");
                    if (attribute != null)
                    {
                        this.postProcessObject.VectorShowAllValues = (bool)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("ShowValuesMinRange");
                    if (attribute != null)
                    {
                        this.postProcessObject.VectorShowValuesMinRange = (float)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("ShowValuesMaxRange");
                    if (attribute != null)
                    {
                        this.postProcessObject.VectorShowValuesMaxRange = (float)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("ShowValuesInverse");
                    if (attribute != null)
                    {
                        this.postProcessObject.VectorShowValuesInverse = (bool)attribute;
                    }

                    // The largest-values flag and count are read as bool and int.
                    attribute = vectorPropertiesElement.Attribute("ShowLargestValues");
                    if (attribute != null)
                    {
                        this.postProcessObject.VectorShowLargestValues = (bool)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("LargestValuesCount");
                    if (attribute != null)
                    {
                        this.postProcessObject.VectorLargestValuesCount = (int)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("ValueFormat");
                    if (attribute != null)
                    {
                        this.postProcessObject.VectorValueFormat = (int)attribute;
                    }
                    attribute = vectorPropertiesElement.Attribute("ValuePrecision");
                    if (attribute != null)
                    {
                        this.postProcessObject.VectorValuePrecision = (int)attribute;
                    }

                }

                // Tensor settings, applied the same way as the vector ones.
                XElement tensorPropertiesElement = sceneElement.Element("TensorProperties");
                if (tensorPropertiesElement != null)
                {
                    attribute = tensorPropertiesElement.Attribute("LineWidth");
                    if (attribute != null)
                    {
                        // Read as a float.
                        this.postProcessObject.TensorLineWidth = (float)attribute;
                    }
                    attribute = tensorPropertiesElement.Attribute("UseOnlyTwoColors");
                    if (attribute != null)
                    {
                        this.postProcessObject.TensorUseOnlyTwoColors = (bool)attribute;
                    }
                    attribute = tensorPropertiesElement.Attribute("PositiveColor");
                    if (attribute != null)
                    {
                        // The positive colour is decoded through ColorConverter, which throws on
                        // malformed text and ends the load.
                        var color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString((string)attribute);

                        this.postProcessObject.TensorPositiveAlpha = color.A / 255f;
                        this.postProcessObject.TensorPositiveRed = color.R / 255f;
                        this.postProcessObject.TensorPositiveGreen = color.G / 255f;
                        this.postProcessObject.TensorPositiveBlue = color.B / 255f;
                    }
                    attribute = tensorPropertiesElement.Attribute("NegativeColor");
                    if (attribute != null)
                    {
                        // The negative colour is decoded the same way and is independent of the
                        // two-colour flag.
                        var color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString((string)attribute);

                        this.postProcessObject.TensorNegativeAlpha = color.A / 255f;
                        this.postProcessObject.TensorNegativeRed = color.R / 255f;
                        this.postProcessObject.TensorNegativeGreen = color.G / 255f;
                        this.postProcessObject.TensorNegativeBlue = color.B / 255f;
                    }
                    attribute = tensorPropertiesElement.Attribute("ShowAllTensors");
                    if (attribute != null)
                    {
                        // The show-all flag is applied before the tensor range values.
                        this.postProcessObject.TensorShowAllTensors = (bool)attribute;
                    }
                    attribute = tensorPropertiesElement.Attribute("ShowTensorsMin");
                    if (attribute != null)
                    {
                        this.postProcessObject.TensorShowTensorsMin = (float)attribute;
                    }
                    attribute = tensorPropertiesElement.Attribute("ShowTensorsMax");
                    if (attribute != null)
                    {
                        this.postProcessObject.TensorShowTensorsMax = (float)attribute;
                    }
                    attribute = tensorPropertiesElement.Attribute("ShowTensorsInverse");
                    if (attribute != null)
                    {
                        this.postProcessObject.TensorShowTensorsInverse = (bool)attribute;
                    }
                    attribute = tensorPropertiesElement.Attribute("LengthScale");
                    if (attribute != null)
                    {
                        this.postProcessObject.TensorLengthScale = (float)attribute;
                    }
                    attribute = tensorPropertiesElement.Attribute("ArrowScale");
                    if (attribute != null)
                    {
                        this.postProcessObject.TensorArrowScale = (float)attribute;
                    }
                    attribute = tensorPropertiesElement.Attribute("ShowLabels");
                    if (attribute != null)
                    {
                        this.postProcessObject.TensorShowLabels = (bool)attribute;
                    }

                    attribute = tensorPropertiesElement.Attribute("ShowValuesRange");
                    if (attribute != null)
                    {
                        // The value-range settings mirror the vector block above.
                        this.postProcessObject.TensorShowValuesRange = (bool)attribute;
                    }
                    attribute = tensorPropertiesElement.Attribute("ShowAllValues");
                    if (attribute != null)
                    {
                        this.postProcessObject.TensorShowAllValues = (bool)attribute;
                    }

                    attribute = tensorPropertiesElement.Attribute("ShowValuesMinRange");
                    if (attribute != null)
                    {
                        this.postProcessObject.TensorShowValuesMinRange = (float)attribute;
                    }
                    attribute = tensorPropertiesElement.Attribute("ShowValuesMaxRange");
                    if (attribute != null)
                    {
                        this.postProcessObject.TensorShowValuesMaxRange = (float)attribute;
                    }
                    attribute = tensorPropertiesElement.Attribute("ShowValuesInverse");
                    if (attribute != null)
                    {
                        this.postProcessObject.TensorShowValuesInverse = (bool)attribute;
                    }

                    attribute = tensorPropertiesElement.Attribute("ShowMinMaxValues");
                    if (attribute != null)
                    {
                        // The min/max flag and count are read as bool and int.
                        this.postProcessObject.TensorShowMinMaxValues = (bool)attribute;
                    }
                    attribute = tensorPropertiesElement.Attribute("MinMaxValuesCount");
                    if (attribute != null)
                    {
                        this.postProcessObject.TensorMinMaxValuesCount = (int)attribute;
                    }
                    attribute = tensorPropertiesElement.Attribute("ValueFormat");
                    if (attribute != null)
                    {
                        this.postProcessObject.TensorValueFormat = (int)attribute;
                    }
                    attribute = tensorPropertiesElement.Attribute("ValuePrecision");
                    if (attribute != null)
                    {
                        this.postProcessObject.TensorValuePrecision = (int)attribute;
                    }
                }

                XElement planesPropertiesElement = sceneElement.Element("PlanesProperties");
                // The PlanesProperties element is ignored for files without a positive VersionId,
                // even when it is present.
                if (planesPropertiesElement != null && versionId > 0)
                {
                    attribute = planesPropertiesElement.Attribute("CutPlanesFontSize");
                    if (attribute != null)
                    {
                        // Read as a double.
                        this.postProcessObject.CutPlanesFontSize = (double)attribute;
                    }
                    attribute = planesPropertiesElement.Attribute("ClippingAutomaticUpdatePosition");
                    if (attribute != null)
                    {
                        // The automatic update flags for clipping and cuts are plain bool
                        // assignments.
                        postProcessObject.ClippingAutomaticUpdatePosition = (bool)attribute;
                    }
                    attribute = planesPropertiesElement.Attribute("CutsAutomaticUpdatePosition");
                    if (attribute != null)
                    {
                        postProcessObject.CutsAutomaticUpdatePosition = (bool)attribute;
                    }
                    attribute = planesPropertiesElement.Attribute("CutPlaneViewStyle");
                    CutPlaneViewStyles cutPlaneViewStyle;
                    // The view style parse is case-insensitive, and an unknown name keeps the
                    // current style.
                    if (attribute != null && Enum.TryParse<CutPlaneViewStyles>((string)attribute, true, out cutPlaneViewStyle))
                    {
                        postProcessObject.CutPlaneViewStyle = cutPlaneViewStyle;
                    }

                    attribute = planesPropertiesElement.Attribute("UseRelativePlanesDelta");
                    if (attribute != null)
                    {
                        // The plane delta values are applied here for newer files. Older files
                        // take them from GeneralProperties.
                        postProcessObject.UseRelativePlanesDelta = (bool)attribute;
                    }
                    attribute = planesPropertiesElement.Attribute("RelativePlanesDelta");
                    if (attribute != null)
                    {
                        postProcessObject.RelativePlanesDelta = (double)attribute;
                    }
                    attribute = planesPropertiesElement.Attribute("AbsolutePlanesDeltaX");
                    if (attribute != null)
                    {
                        postProcessObject.AbsolutePlanesDeltaX = (double)attribute;
                    }
                    attribute = planesPropertiesElement.Attribute("AbsolutePlanesDeltaY");
                    if (attribute != null)
                    {
                        postProcessObject.AbsolutePlanesDeltaY = (double)attribute;
                    }
                    attribute = planesPropertiesElement.Attribute("AbsolutePlanesDeltaZ");
                    if (attribute != null)
                    {
                        postProcessObject.AbsolutePlanesDeltaZ = (double)attribute;
                    }

                    attribute = planesPropertiesElement.Attribute("Evolutions1DScale_Nx");
                    if (attribute != null)
                    {
                        // The six evolution quantity scales are read as doubles, each kept when
                        // absent.
                        this.postProcessObject.Evolutions1DScale_Nx = (double)attribute;
                    }
                    attribute = planesPropertiesElement.Attribute("Evolutions1DScale_Vy");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolutions1DScale_Vy = (double)attribute;
                    }
                    attribute = planesPropertiesElement.Attribute("Evolutions1DScale_Vz");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolutions1DScale_Vz = (double)attribute;
                    }
                    attribute = planesPropertiesElement.Attribute("Evolutions1DScale_Mx");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolutions1DScale_Mx = (double)attribute;
                    }
                    attribute = planesPropertiesElement.Attribute("Evolutions1DScale_My");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolutions1DScale_My = (double)attribute;
                    }
                    attribute = planesPropertiesElement.Attribute("Evolutions1DScale_Mz");
                    if (attribute != null)
                    {
                        this.postProcessObject.Evolutions1DScale_Mz = (double)attribute;
                    }
                    attribute = planesPropertiesElement.Attribute("SameEvolution1DDisplacementForForces");
                    if (attribute != null)
                    {
                        // The two shared-displacement flags are read as bools.
                        this.postProcessObject.SameEvolution1DDisplacementForForces = (bool)attribute;
                    }
                    attribute = planesPropertiesElement.Attribute("SameEvolution1DDisplacementForMoments");
                    if (attribute != null)
                    {
                        this.postProcessObject.SameEvolution1DDisplacementForMoments = (bool)attribute;
                    }
                }

                // Scalar colour-scale settings are read from "ColorScale" when present, and
                // otherwise from "ScalarColorScale", which is the name Serialize writes.
                XElement colorscaleElement = sceneElement.Element("ColorScale") ?? sceneElement.Element("ScalarColorScale");
                // The element is turned into a ColorScale, its items are converted to settings,
                // and the result replaces the object's settings for that result type.
                if (colorscaleElement != null)
                {
                    // The current IsoAreas flag is passed in. For this reason the data elements,
                    // which set ScalarDrawIsoAreas, VectorDrawIsoAreas and TensorDrawIsoAreas, are
                    // read before the colour scales.
                    ColorScale.ColorScale cs = ColorScale.ColorScale.DeserializeFrom(colorscaleElement, postProcessObject.ScalarDrawIsoAreas, ResultType.Scalar);
                    // The items are converted into settings before those settings are handed to
                    // the object.
                    cs.ConvertColorScaleItemsToSettings();
                    // The settings object carries its own result type, so one setter serves
                    // scalar, vector and tensor scales.
                    postProcessObject.SetColorScaleSettings(cs.Settings);

                    // A Standard colour scale sets a flag on the post-process object so that its
                    // standard scale is refreshed.
                    if(cs.ColorScaleType == ColorScaleTypes.Standard)
                    {
                        this.postProcessObject.NeedToUpdateScalarColorScale_Standard = true;
                    }
                }

                // The vector scale takes the vector IsoAreas flag read in VectorData.
                XElement vectorColorscaleElement = sceneElement.Element("VectorColorScale");
                if (vectorColorscaleElement != null)
                {
                    ColorScale.ColorScale cs = ColorScale.ColorScale.DeserializeFrom(vectorColorscaleElement, postProcessObject.VectorDrawIsoAreas, ResultType.Vector);
                    cs.ConvertColorScaleItemsToSettings();
                    postProcessObject.SetColorScaleSettings(cs.Settings);

                    // A Standard vector scale sets the same flag as a Standard scalar scale.
                    if (cs.ColorScaleType == ColorScaleTypes.Standard)
                    {
                        this.postProcessObject.NeedToUpdateScalarColorScale_Standard = true;
                    }
                }

                // The tensor scale takes the tensor IsoAreas flag read in TensorData.
                XElement tensorColorscaleElement = sceneElement.Element("TensorColorScale");
                if (tensorColorscaleElement != null)
                {
                    ColorScale.ColorScale cs = ColorScale.ColorScale.DeserializeFrom(tensorColorscaleElement, postProcessObject.TensorDrawIsoAreas, ResultType.Tensor);
                    cs.ConvertColorScaleItemsToSettings();
                    postProcessObject.SetColorScaleSettings(cs.Settings);

                    if (cs.ColorScaleType == ColorScaleTypes.Standard)
                    {
                        // As with the vector scale, the scalar standard-scale flag is the one that
                        // is set.
                        this.postProcessObject.NeedToUpdateScalarColorScale_Standard = true;
                    }
                }

                // The limits option and its two values are applied independently.
                XElement valueLimitElement = sceneElement.Element("ValueLimit");
                if (valueLimitElement != null)
                {
                    attribute = valueLimitElement.Attribute("ValueLimitsOption");
                    ValueLimitsOptions valueLimitsOption;
                    if (attribute != null && Enum.TryParse<ValueLimitsOptions>((string)attribute, true, out valueLimitsOption))
                    {
                        // The option is applied only when its name parses case-insensitively.
                        this.postProcessObject.ValueLimitsOption = valueLimitsOption;
                    }
                    attribute = valueLimitElement.Attribute("LimitValueMin");
                    if (attribute != null)
                    {
                        this.postProcessObject.LimitValueMin = (double)attribute;
                    }
                    attribute = valueLimitElement.Attribute("LimitValueMax");
                    if (attribute != null)
                    {
                        this.postProcessObject.LimitValueMax = (double)attribute;
                    }
                }

                XElement cutPlanesElement = sceneElement.Element("CutPlanes");
                // When present, this replaces the whole cut-plane set, including generators,
                // annotations and evolutions.
                if (cutPlanesElement != null)
                {
                    // The arrow size maps back to CutPlaneAxisScale, which Serialize wrote under
                    // this name.
                    attribute = cutPlanesElement.Attribute("RelativeArrowSize");
                    if (attribute != null)
                    {
                        this.postProcessObject.CutPlaneAxisScale = (double)attribute;
                    }

                    // Fresh collections are built, so none of the current cut planes or their
                    // extras survive.
                    List<PlaneDefinition> planes = new List<PlaneDefinition>();
                    Dictionary<PlaneDefinition, PlaneAnnotation> cutPlaneAnnotations = new Dictionary<PlaneDefinition, PlaneAnnotation>();
                    Dictionary<PlaneDefinition, PlanesGenerator> cutPlanesGenerators = new Dictionary<PlaneDefinition, PlanesGenerator>();
                    Dictionary<PlanesGenerator, Planes1DEvolution> cutPlanes1DEvolutions = new Dictionary<PlanesGenerator, Planes1DEvolution>();

                    // Only CutPlane children are read. Other child elements are ignored.
                    foreach (XElement cutPlaneElement in cutPlanesElement.Elements("CutPlane"))
                    {
                        // A CutPlane without an ID returns null and is skipped together with its
                        // children.
                        PlaneDefinition plane = deserializePlaneDefinition(cutPlaneElement);
                        if (plane != null)
                        {
                            planes.Add(plane);

                            XElement cutPlaneAnnotationElement = cutPlaneElement.Element("PlaneAnnotation");
                            if (cutPlaneAnnotationElement != null)
                            {
                                PlaneAnnotation annotation = deserializePlaneAnnotation(cutPlaneAnnotationElement, plane);
                                // Each plane is a new instance, so every annotation gets its own
                                // dictionary key.
                                cutPlaneAnnotations[plane] = annotation;
                            }

                            XElement cutPlanesGeneratorElement = cutPlaneElement.Element("PlanesGenerator");
                            if (cutPlanesGeneratorElement != null)
                            {
                                // The generator is keyed by the same plane instance that was added
                                // to the list, so the later lookups by reference match.
                                PlanesGenerator generator = this.deserializePlanesGenerator(cutPlanesGeneratorElement, plane);
                                cutPlanesGenerators[plane] = generator;

                                XElement planes1DEvolutionElement = cutPlaneElement.Element("Planes1DEvolution");
                                if (planes1DEvolutionElement != null)
                                {
                                    // A 1D evolution is read only inside a cut plane that also has
                                    // a generator, because the evolution is built from that
                                    // generator.
                                    Planes1DEvolution evolution1D = this.deserializePlanes1DEvolution(planes1DEvolutionElement, generator);
                                    // The evolution is keyed by the generator instance just
                                    // created, matching how Serialize looks it up.
                                    cutPlanes1DEvolutions[generator] = evolution1D;
                                }
                            }
                        }
                    }

                    // The cut planes are set together with their generators first. Then come the
                    // annotations and the 1D evolutions keyed by those same generator instances,
                    // and finally the displacements above the planes are recomputed from all of
                    // them.
                    postProcessObject.SetCutPlanes(planes, cutPlanesGenerators);
                    // Annotations are set after the planes, so they refer to planes the object
                    // already holds.
                    postProcessObject.SetCutPlaneAnnotations(cutPlaneAnnotations);

                    postProcessObject.SetCutPlane1DEvolutions(cutPlanes1DEvolutions);
                    // This runs last, after the planes, generators and evolutions have all been
                    // set.
                    postProcessObject.Update1DEvolutionDisplacementsAbovePlanes();
                }

                // Clipping planes are read as bare definitions and replace the current set.
                XElement clippingPlanesElement = sceneElement.Element("ClippingPlanes");
                if (clippingPlanesElement != null)
                {
                    // A fresh list is built, so no current clipping plane survives.
                    List<PlaneDefinition> planes = new List<PlaneDefinition>();
                    foreach (XElement clippingPlaneElement in clippingPlanesElement.Elements("ClippingPlane"))
                    {
                        // The same reader as for cut planes is used, so an element without an ID
                        // returns null and is skipped.
                        PlaneDefinition plane = deserializePlaneDefinition(clippingPlaneElement);
                        if (plane != null)
                        {
                            planes.Add(plane);
                        }
                    }

                    // The clipping set is replaced by the planes that were read. Planes without an
                    // ID are not included.
                    postProcessObject.SetClippingPlanes(planes);
                }
            }
            catch (System.Xml.XmlException)
            {
                // An XML error gives a warning, and the window stays with whatever was already
                // applied.
                WindowManager.ReportMessage("Project file has invalid format." + Environment.NewLine + "Structure window was not loaded properly.", "XML Exception while loading project file", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
            }
            catch (Exception)
            {
                // Any other exception, such as a cast of malformed text, is reported the same way,
                // with a different title.
                WindowManager.ReportMessage("Project file has invalid format." + Environment.NewLine + "Structure window was not loaded properly.", "Exception while loading project file", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// Builds a plane from one element, reading the point attributes that match its definition
        /// type. It returns null only when the ID is absent.
        /// </summary>
        private static PlaneDefinition deserializePlaneDefinition(XElement cutPlaneElement)
        {
            XAttribute attribute = cutPlaneElement.Attribute("ID");
            // A plane without an ID cannot be constructed. It returns null, and the callers that
            // check for null skip it.
            if (attribute == null)
            {
                return null;
            }

            // A non-integer ID throws a FormatException. This ends the whole DeserializeFrom
            // through its general catch.
            PlaneDefinition plane = new PlaneDefinition((int)attribute);

            // Each flag is applied only when present and otherwise keeps the value the constructor
            // gave it.
            attribute = cutPlaneElement.Attribute("IsEnabled");
            if (attribute != null)
            {
                plane.IsEnabled = (bool)attribute;
            }

            attribute = cutPlaneElement.Attribute("IsValid");
            if (attribute != null)
            {
                plane.IsValid = (bool)attribute;
            }

            attribute = cutPlaneElement.Attribute("IsShown");
            if (attribute != null)
            {
                plane.IsShown = (bool)attribute;
            }

            PlaneDefinitionTypes planeDefinitionType;
            attribute = cutPlaneElement.Attribute("PlaneDefinitionType");
            if (attribute != null && Enum.TryParse<PlaneDefinitionTypes>((string)attribute, true, out planeDefinitionType))
            {
                plane.PlaneDefinitionType = planeDefinitionType;
            }
            else
            {
                // Only the local variable falls back here, to choose which attributes to read.
                // plane.PlaneDefinitionType keeps the value set by the constructor.
                planeDefinitionType = PlaneDefinitionTypes.ByTwoVectors;
            }

            if (planeDefinitionType == PlaneDefinitionTypes.ByTwoVectors)
            {
                // In the two-vector form, each value falls back to the corresponding three-point
                // attribute (Point1 for the point on the plane, Point2 for the normal origin,
                // Point3 for the normal direction). This lets a plane stored only with point
                // attributes still load.
                attribute = cutPlaneElement.Attribute("PointOnPlaneX") ?? cutPlaneElement.Attribute("Point1X");
                if (attribute != null)
                {
                    plane.PointOnPlaneX = (double)attribute;
                }
                attribute = cutPlaneElement.Attribute("PointOnPlaneY") ?? cutPlaneElement.Attribute("Point1Y");
                if (attribute != null)
                {
                    plane.PointOnPlaneY = (double)attribute;
                }
                attribute = cutPlaneElement.Attribute("PointOnPlaneZ") ?? cutPlaneElement.Attribute("Point1Z");
                if (attribute != null)
                {
                    plane.PointOnPlaneZ = (double)attribute;
                }

                attribute = cutPlaneElement.Attribute("NormalOriginX") ?? cutPlaneElement.Attribute("Point2X");
                if (attribute != null)
                {
                    plane.NormalOriginX = (double)attribute;
                }
                attribute = cutPlaneElement.Attribute("NormalOriginY") ?? cutPlaneElement.Attribute("Point2Y");
                if (attribute != null)
                {
                    plane.NormalOriginY = (double)attribute;
                }
                attribute = cutPlaneElement.Attribute("NormalOriginZ") ?? cutPlaneElement.Attribute("Point2Z");
                if (attribute != null)
                {
                    plane.NormalOriginZ = (double)attribute;
                }

                attribute = cutPlaneElement.Attribute("NormalDirectionX") ?? cutPlaneElement.Attribute("Point3X");
                if (attribute != null)
                {
                    plane.NormalDirectionX = (double)attribute;
                }
                attribute = cutPlaneElement.Attribute("NormalDirectionY") ?? cutPlaneElement.Attribute("Point3Y");
                if (attribute != null)
                {
                    plane.NormalDirectionY = (double)attribute;
                }
                attribute = cutPlaneElement.Attribute("NormalDirectionZ") ?? cutPlaneElement.Attribute("Point3Z");
                if (attribute != null)
                {
                    plane.NormalDirectionZ = (double)attribute;
                }
            }
            else
            {
                // The three-point form reads Point1 to Point3 without any fallback names.
                attribute = cutPlaneElement.Attribute("Point1X");
                if (attribute != null)
                {
                    plane.Point1X = (double)attribute;
                }
                attribute = cutPlaneElement.Attribute("Point1Y");
                if (attribute != null)
                {
                    plane.Point1Y = (double)attribute;
                }
                attribute = cutPlaneElement.Attribute("Point1Z");
                if (attribute != null)
                {
                    plane.Point1Z = (double)attribute;
                }

                attribute = cutPlaneElement.Attribute("Point2X");
                if (attribute != null)
                {
                    plane.Point2X = (double)attribute;
                }
                attribute = cutPlaneElement.Attribute("Point2Y");
                if (attribute != null)
                {
                    plane.Point2Y = (double)attribute;
                }
                attribute = cutPlaneElement.Attribute("Point2Z");
                if (attribute != null)
                {
                    plane.Point2Z = (double)attribute;
                }

                attribute = cutPlaneElement.Attribute("Point3X");
                if (attribute != null)
                {
                    plane.Point3X = (double)attribute;
                }
                attribute = cutPlaneElement.Attribute("Point3Y");
                if (attribute != null)
                {
                    plane.Point3Y = (double)attribute;
                }
                attribute = cutPlaneElement.Attribute("Point3Z");
                if (attribute != null)
                {
                    plane.Point3Z = (double)attribute;
                }
            }

            // The tangent values are read for both definition types.
            attribute = cutPlaneElement.Attribute("TangentOriginX");
            if (attribute != null)
            {
                plane.TangentOriginX = (double)attribute;
            }
            attribute = cutPlaneElement.Attribute("TangentOriginY");
            if (attribute != null)
            {
                plane.TangentOriginY = (double)attribute;
            }
            attribute = cutPlaneElement.Attribute("TangentOriginZ");
            if (attribute != null)
            {
                plane.TangentOriginZ = (double)attribute;
            }

            attribute = cutPlaneElement.Attribute("TangentDirectionX");
            if (attribute != null)
            {
                plane.TangentDirectionX = (double)attribute;
            }
            attribute = cutPlaneElement.Attribute("TangentDirectionY");
            if (attribute != null)
            {
                plane.TangentDirectionY = (double)attribute;
            }
            attribute = cutPlaneElement.Attribute("TangentDirectionZ");
            if (attribute != null)
            {
                plane.TangentDirectionZ = (double)attribute;
            }

            // The plane centre is read before the deformed centre, which may copy it.
            attribute = cutPlaneElement.Attribute("PlaneCenterX");
            if (attribute != null)
            {
                plane.PlaneCenterX = (double)attribute;
            }
            attribute = cutPlaneElement.Attribute("PlaneCenterY");
            if (attribute != null)
            {
                plane.PlaneCenterY = (double)attribute;
            }
            attribute = cutPlaneElement.Attribute("PlaneCenterZ");
            if (attribute != null)
            {
                plane.PlaneCenterZ = (double)attribute;
            }

            // When no deformed centre is stored, it defaults to the undeformed centre read just
            // above. For this reason PlaneCenter must be read first.
            attribute = cutPlaneElement.Attribute("DeformedPlaneCenterX");
            if (attribute != null)
            {
                plane.DeformedPlaneCenterX = (double)attribute;
            }
            else
            {
                // The Y and Z components fall back the same way. For example, an element with
                // PlaneCenterX=2 and no DeformedPlaneCenterX gives a deformed X of 2.
                plane.DeformedPlaneCenterX = plane.PlaneCenterX;
            }
            attribute = cutPlaneElement.Attribute("DeformedPlaneCenterY");
            if (attribute != null)
            {
                plane.DeformedPlaneCenterY = (double)attribute;
            }
            else
            {
                plane.DeformedPlaneCenterY = plane.PlaneCenterY;
            }
            attribute = cutPlaneElement.Attribute("DeformedPlaneCenterZ");
            if (attribute != null)
            {
                plane.DeformedPlaneCenterZ = (double)attribute;
            }
            else
            {
                plane.DeformedPlaneCenterZ = plane.PlaneCenterZ;
            }

            // The returned plane is a new instance, used as the key in the dictionaries the caller
            // fills.
            return plane;
        }

        /// <summary>
        /// Builds an annotation bound to the given plane. Any plane centre stored on the annotation
        /// element is also written back into that plane.
        /// </summary>
        private static PlaneAnnotation deserializePlaneAnnotation(XElement planeAnnotationElement, PlaneDefinition plane)
        {
            PlaneAnnotation annotation = new PlaneAnnotation(plane);

            XAttribute attribute = planeAnnotationElement.Attribute("NormalForce");
            if (attribute != null)
            {
                // The force and moment values are read as doubles, each kept when absent.
                annotation.NormalForce = (double)attribute;
            }

            attribute = planeAnnotationElement.Attribute("ShearForceY");
            if (attribute != null)
            {
                annotation.ShearForceY = (double)attribute;
            }

            attribute = planeAnnotationElement.Attribute("ShearForceZ");
            if (attribute != null)
            {
                annotation.ShearForceZ = (double)attribute;
            }

            attribute = planeAnnotationElement.Attribute("MomentX");
            if (attribute != null)
            {
                annotation.MomentX = (double)attribute;
            }

            attribute = planeAnnotationElement.Attribute("MomentY");
            if (attribute != null)
            {
                annotation.MomentY = (double)attribute;
            }

            attribute = planeAnnotationElement.Attribute("MomentZ");
            if (attribute != null)
            {
                annotation.MomentZ = (double)attribute;
            }

            // A plane centre stored on the annotation overrides both the plane's centre and its
            // deformed centre. This means it wins over the values read from the plane element
            // itself.
            attribute = planeAnnotationElement.Attribute("PlaneCenterX");
            if (attribute != null)
            {
                // Both centres are set to the same value, which wipes out any separate deformed
                // centre read from the plane element.
                plane.PlaneCenterX = (double)attribute;
                plane.DeformedPlaneCenterX = (double)attribute;
            }

            attribute = planeAnnotationElement.Attribute("PlaneCenterY");
            if (attribute != null)
            {
                plane.PlaneCenterY = (double)attribute;
                plane.DeformedPlaneCenterY = (double)attribute;
            }

            attribute = planeAnnotationElement.Attribute("PlaneCenterZ");
            if (attribute != null)
            {
                plane.PlaneCenterZ = (double)attribute;
                plane.DeformedPlaneCenterZ = (double)attribute;
            }

            // The name "IsShownAnnotation" is tried first, and "IsShown" is the fallback when it
            // is absent.
            attribute = planeAnnotationElement.Attribute("IsShownAnnotation") ?? planeAnnotationElement.Attribute("IsShown");
            if (attribute != null)
            {
                // Applied only when one of the two names is present.
                annotation.IsShown = (bool)attribute;
            }

            attribute = planeAnnotationElement.Attribute("IsEnabled");
            if (attribute != null)
            {
                // IsEnabled is read after IsShown. The order has no effect, because they are
                // separate properties.
                annotation.IsEnabled = (bool)attribute;
            }

            // When either legend coordinate is missing, the annotation is flagged so that its
            // legend position is computed again instead of using the default or half-restored
            // coordinates.
            annotation.NeedToRestoreLegendPosition = planeAnnotationElement.Attribute("LegendX") == null || planeAnnotationElement.Attribute("LegendY") == null;

            attribute = planeAnnotationElement.Attribute("LegendX");
            if (attribute != null)
            {
                // A present coordinate is still applied when the other is absent, though the
                // restore flag is already raised.
                annotation.LegendX = (double)attribute;
            }

            attribute = planeAnnotationElement.Attribute("LegendY");
            if (attribute != null)
            {
                annotation.LegendY = (double)attribute;
            }

            // The caller stores the annotation by plane or adds it to an evolution list.
            return annotation;
        }

        /// <summary>
        /// Builds a generator bound to the given reference plane, the same instance that sits in
        /// the cut-plane list, and fills its generated planes in document order.
        /// </summary>
        private PlanesGenerator deserializePlanesGenerator(XElement element, PlaneDefinition referencePlane)
        {
            PlanesGenerator generator = new PlanesGenerator(referencePlane);

            XAttribute attribute = element.Attribute("IsEnabled");
            if (attribute != null)
            {
                generator.IsEnabled = (bool)attribute;
            }

            attribute = element.Attribute("IsValid");
            if (attribute != null)
            {
                generator.IsValid = (bool)attribute;
            }

            attribute = element.Attribute("AreShownGeneratedPlanes");
            if (attribute != null)
            {
                generator.AreShownGeneratedPlanes = (bool)attribute;
            }

            attribute = element.Attribute("PlanesToGenerate");
            if (attribute != null)
            {
                // The plane count is read with an (int) cast.
                generator.PlanesToGenerate = (int)attribute;
            }

            attribute = element.Attribute("GenerateOverWholeModel");
            if (attribute != null)
            {
                // Read before the coordinate branch, which checks the flag's value after this
                // assignment.
                generator.GenerateOverWholeModel = (bool)attribute;
            }

            // Only the attribute set that matches the mode is read: direction over the whole
            // model, or start and end points otherwise. This mirrors what serializePlanesGenerator
            // writes.
            if (generator.GenerateOverWholeModel)
            {
                attribute = element.Attribute("GenerateDirectionX");
                if (attribute != null)
                {
                    // The direction components are each kept when absent.
                    generator.GenerateDirectionX = (double)attribute;
                }
                attribute = element.Attribute("GenerateDirectionY");
                if (attribute != null)
                {
                    generator.GenerateDirectionY = (double)attribute;
                }
                attribute = element.Attribute("GenerateDirectionZ");
                if (attribute != null)
                {
                    generator.GenerateDirectionZ = (double)attribute;
                }
            }
            else
            {
                attribute = element.Attribute("GenerateStartX");
                if (attribute != null)
                {
                    // The start and end points are read only when GenerateOverWholeModel is false.
                    generator.GenerateStartX = (double)attribute;
                }
                attribute = element.Attribute("GenerateStartY");
                if (attribute != null)
                {
                    generator.GenerateStartY = (double)attribute;
                }
                attribute = element.Attribute("GenerateStartZ");
                if (attribute != null)
                {
                    generator.GenerateStartZ = (double)attribute;
                }

                attribute = element.Attribute("GenerateEndX");
                if (attribute != null)
                {
                    generator.GenerateEndX = (double)attribute;
                }
                attribute = element.Attribute("GenerateEndY");
                if (attribute != null)
                {
                    generator.GenerateEndY = (double)attribute;
                }
                attribute = element.Attribute("GenerateEndZ");
                if (attribute != null)
                {
                    generator.GenerateEndZ = (double)attribute;
                }
            }

            // The generated planes are read only when their container element exists.
            XElement generatedPlanesElement = element.Element("GeneratedPlanes");
            if (generatedPlanesElement != null)
            {
                // Each generated plane goes through the same reader as a cut plane, so an element
                // without an ID yields null here.
                foreach (XElement generatedPlaneElement in generatedPlanesElement.Elements("GeneratedPlane"))
                {
                    PlaneDefinition generatedPlane = deserializePlaneDefinition(generatedPlaneElement);
                    // Generated planes keep document order, which deserializePlanes1DEvolution
                    // relies on when matching annotations by position.
                    generator.GeneratedPlanes.Add(generatedPlane);
                }
            }

            // The caller stores this generator under its reference plane.
            return generator;
        }

        private Planes1DEvolution deserializePlanes1DEvolution(XElement element, PlanesGenerator generator)
        {
            // The evolution is bound to this scene's post-process object, so this reader is an
            // instance method, unlike the plane readers.
            Planes1DEvolution evolution1D = new Planes1DEvolution(generator, this.postProcessObject);

            XAttribute attribute = element.Attribute("IsShown");
            if (attribute != null)
            {
                // The flags are applied onto the evolution created with its default values.
                evolution1D.IsShown = (bool)attribute;
            }

            attribute = element.Attribute("IsEnabled");
            if (attribute != null)
            {
                evolution1D.IsEnabled = (bool)attribute;
            }

            attribute = element.Attribute("IncludeReferencePlane");
            if (attribute != null)
            {
                evolution1D.IncludeReferencePlane = (bool)attribute;
            }

            XElement quantitiesElement = element.Element("Quantities");
            if (quantitiesElement != null)
            {
                // index advances only in the replace branch, so appended quantities do not move
                // it. For example, with 3 default quantities and 5 stored ones, the first 3 are
                // replaced and 2 are appended.
                int index = 0;
                foreach (XElement quantityElement in quantitiesElement.Elements("Quantity"))
                {
                    // Each quantity is built from its own element, and defaults fill any missing
                    // attributes.
                    IntegratedQuantityOnCutPlane quantity = this.deserializeQuantity(quantityElement);
                    // Stored quantities replace the defaults created with the evolution, position
                    // by position, in document order. Quantities beyond the existing list are
                    // appended.
                    if (index < evolution1D.Quantities.Count)
                    {
                        evolution1D.Quantities[index] = quantity;
                        index++;
                    }
                    else
                    {
                        evolution1D.Quantities.Add(quantity);
                    }
                }
            }

            XElement planeAnnotationsElemen = element.Element("Evolution1DAnnotations");
            // The count includes all child elements, not only Evolution1DAnnotation ones. The
            // planes are then taken from the Evolution1DAnnotation elements.
            if (planeAnnotationsElemen != null && planeAnnotationsElemen.Elements() != null)
            {
                // count uses every child element, so a stray child of another name makes the count
                // differ.
                int count = planeAnnotationsElemen.Elements().Count();
                // Generated planes are already loaded at this point because the generator is
                // deserialized before its evolution.
                int maxPlanesCount = generator.GeneratedPlanes.Count;
                if (evolution1D.IncludeReferencePlane)
                {
                    // The reference plane adds one to the expected count only when it is included.
                    maxPlanesCount++;
                }
                // The annotations are restored only when their count equals the generated planes
                // plus one for the reference plane when it is included. Any mismatch drops all of
                // them, so annotations are never attached to the wrong plane.
                if (count == maxPlanesCount)
                {
                    // index walks the annotations in document order and picks the matching plane.
                    int index = 0;
                    foreach (XElement evolution1DAnnotationElement in planeAnnotationsElemen.Elements("Evolution1DAnnotation"))
                    {
                        PlaneDefinition plane;
                        // The first annotations map to the generated planes in order, and the one
                        // after them maps to the reference plane. For example, with 3 generated
                        // planes and the reference included, the count must be 4, and the fourth
                        // element belongs to the reference plane.
                        if (index < generator.GeneratedPlanes.Count)
                        {
                            plane = generator.GeneratedPlanes[index];
                        }
                        else
                        {
                            plane = generator.ReferencePlane;
                        }

                        // deserializePlaneAnnotation may overwrite the centre of the chosen
                        // generated or reference plane.
                        PlaneAnnotation annotation = deserializePlaneAnnotation(evolution1DAnnotationElement, plane);
                        // Annotations are appended, so their list order follows the generated
                        // planes and then the reference plane.
                        evolution1D.PlaneAnnotations.Add(annotation);

                        index++;
                    }
                }
            }
            // The caller keys this evolution by its generator.
            return evolution1D;
        }

        private IntegratedQuantityOnCutPlane deserializeQuantity(XElement element)
        {
            // NormalForce is used when Name is missing. When Name is present but unparsable,
            // TryParse leaves the enum's zero value.
            IntegratedQuantitiesOnCutPlane quantityType = IntegratedQuantitiesOnCutPlane.NormalForce;
            double red = 0d, green = 0d, blue = 0d;

            XAttribute attribute = element.Attribute("Name");
            if (attribute != null)
            {
                // The result of TryParse is not checked, so the enum's zero value is used when
                // parsing fails.
                Enum.TryParse<IntegratedQuantitiesOnCutPlane>((string)attribute, true, out quantityType);
            }

            attribute = element.Attribute("Red");
            if (attribute != null)
            {
                // The colour channels are read as doubles before the quantity is constructed,
                // because they are constructor arguments.
                red = (double)attribute;
            }

            attribute = element.Attribute("Green");
            if (attribute != null)
            {
                green = (double)attribute;
            }

            attribute = element.Attribute("Blue");
            if (attribute != null)
            {
                blue = (double)attribute;
            }

            // The colour components default to 0 when absent. IsEnabled can only be set after
            // construction, because it is not a constructor argument.
            IntegratedQuantityOnCutPlane quantity = new IntegratedQuantityOnCutPlane(quantityType, red, green, blue);
            // IsEnabled is applied after construction and otherwise keeps the constructor's value.
            attribute = element.Attribute("IsEnabled");
            if (attribute != null)
            {
                quantity.IsEnabled = (bool)attribute;
            }

            // A new quantity is returned on every call.
            return quantity;
        }

        /// <summary>
        /// Turns ';'-separated text into a 16-value matrix. Any problem yields null instead of an
        /// exception.
        /// </summary>
        public static void DeserializeZoomInFrameMatrixFromString(string source, out double[] matrix)
        {
            // The output is null unless a full 16-value matrix is parsed, and callers pass it on
            // as is.
            matrix = null;
            if (string.IsNullOrEmpty(source))
            {
                return;
            }

            // Splitting on ';' yields one more part than there are separators. The text written by
            // Serialize has 15 separators and so 16 parts.
            string[] numbers = source.Split(';');
            // The zoom matrix is accepted only as exactly 16 numbers separated by ';'. Any other
            // count, or a number that fails to parse, leaves the matrix null.
            if (numbers != null && numbers.Length == 16)
            {
                // A failed parse is swallowed, so matrix stays null.
                try
                {
                    // The numbers are parsed with the invariant culture, so a comma decimal
                    // separator in a value does not parse.
                    matrix = numbers.Select(part => double.Parse(part, NumberStyles.Any, CultureInfo.InvariantCulture)).ToArray();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Updates the caller's vector in place through ref. Empty text or a wrong count leaves it
        /// untouched.
        /// </summary>
        public static void DeserializeLightPositionFromString(string source, ref Vector4 position)
        {
            if (string.IsNullOrEmpty(source))
            {
                return;
            }

            string[] numbers = source.Split(';');
            // The light position needs exactly 4 numbers. A parse failure part-way through keeps
            // the components already assigned, and the rest stay as they were.
            if (numbers != null && numbers.Length == 4)
            {
                try
                {
                    // The components are assigned in order, so a failure at Z leaves X and Y
                    // already updated.
                    position.X = float.Parse(numbers[0], NumberStyles.Any, CultureInfo.InvariantCulture);
                    position.Y = float.Parse(numbers[1], NumberStyles.Any, CultureInfo.InvariantCulture);
                    position.Z = float.Parse(numbers[2], NumberStyles.Any, CultureInfo.InvariantCulture);
                    position.W = float.Parse(numbers[3], NumberStyles.Any, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Draws texture that was loaded from file via <see cref="loadTexture"/>.
        /// </summary>
        protected void drawBackgroundTexture(int texture)
        {
            // Lighting and blending are recorded before they are changed and restored at the end.
            // Otherwise the model drawn after the background would inherit this state.
            bool lightingEnabled = GL.IsEnabled(EnableCap.Lighting);
            // Lighting is turned off so that the quad shows its texture colours unshaded.
            if (lightingEnabled)
            {
                GL.Disable(EnableCap.Lighting);
            }
            bool blendingEnabled = GL.IsEnabled(EnableCap.Blend);
            // Blending is switched on only if it was off, and turned off again at the end only in
            // that case.
            if (!blendingEnabled)
            {
                GL.Enable(EnableCap.Blend);
            }
            // Alpha blending lets the transparency baked into the loaded texture show the cleared
            // background colour through the image.
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            // A white, fully opaque vertex colour leaves the texture colours and alpha unchanged
            // under the default modulate mode.
            GL.Color4(1f, 1f, 1f, 1f);
            // The projection matrix is saved, so it can be restored after this quad.
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            // This sets up a pixel-space orthographic projection with the Y axis flipped, so (0,0)
            // is the control's top-left corner and the quad vertices below can use control pixel
            // sizes directly.
            GL.Ortho(0, sceneControl.Width, sceneControl.Height, 0, 1, -1);
            // The small Z offset keeps the image inside the -1..1 depth range of this projection.
            GL.Translate(0, 0, 0.1);
            // The modelview matrix is saved and reset, so the arcball rotation does not move the
            // background.
            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.ActiveTexture(TextureUnit.Texture0);
            // Texturing is enabled only for this quad and disabled again right after it.
            GL.Enable(EnableCap.Texture2D);
            // Binds the handle passed in, which Draw only supplies when it is positive.
            GL.BindTexture(TextureTarget.Texture2D, texture);

            // The quad always starts at the control's top-left corner.
            System.Drawing.Point topLeft = new System.Drawing.Point(0, 0);
            System.Drawing.Point bottomRight;
            // Aspect-ratio fitting is applied only when both stored texture sizes are positive.
            // Otherwise the image is stretched over the whole control.
            if (KeepAspectRatioOfBackgroundTexture && backgroundTextureWidth > 0 && backgroundTextureHeight > 0)
            {
                int newWidth, newHeight;
                // The two branches fit the image to the control's full width or full height,
                // whichever matches the texture's longer side, and anchor it at the top-left
                // corner. The height formula reduces to Width × texHeight / texWidth. For example,
                // a 1600×900 image in an 800×600 control gives 800 × 900 / 1600 = 450, so the quad
                // is 800×450. The width formula reduces to Height × texWidth / texHeight. For
                // example, a 600×900 image in the same control gives 600 × 600 / 900 = 400, so the
                // quad is 400×600.
                if (backgroundTextureWidth > backgroundTextureHeight)
                {
                    newWidth = sceneControl.Width;
                    newHeight = (int)((double)sceneControl.Height * ((double)sceneControl.Width / (double)sceneControl.Height) * ((double)backgroundTextureHeight / (double)backgroundTextureWidth));
                }
                else
                {
                    newWidth = (int)((double)sceneControl.Width * ((double)sceneControl.Height / (double)sceneControl.Width) * ((double)backgroundTextureWidth / (double)backgroundTextureHeight));
                    newHeight = sceneControl.Height;
                }
                // bottomRight is the pixel size of the quad, because the top-left corner is at the
                // origin.
                bottomRight = new System.Drawing.Point(newWidth, newHeight);
            }
            else
            {
                // Without aspect fitting, the image covers the control's full width and height.
                bottomRight = new System.Drawing.Point(sceneControl.Width, sceneControl.Height);
            }


            // The four vertices run counter-clockwise in screen terms, each paired with the
            // texture corner it shows.
            GL.Begin(PrimitiveType.Quads);
            // The texture coordinates run (0,0) at the top-left to (1,1) at the bottom-right.
            // Together with the flipped ortho projection, this keeps the image upright.
            GL.TexCoord3(0f, 0f, 0f);
            GL.Vertex3(topLeft.X, topLeft.Y, 0f);
            GL.TexCoord3(0f, 1f, 0f);
            GL.Vertex3(topLeft.X, bottomRight.Y, 0f);
            GL.TexCoord3(1f, 1f, 0f);
            GL.Vertex3(bottomRight.X, bottomRight.Y, 0f);
            GL.TexCoord3(1f, 0f, 0f);
            GL.Vertex3(bottomRight.X, topLeft.Y, 0f);
            // The quad is finished before any state is restored.
            GL.End();
            // The texture is unbound and both matrix stacks are popped in reverse push order. This
            // leaves the projection and modelview as RenderScene expects them.
            GL.BindTexture(TextureTarget.Texture2D, 0);
            GL.Disable(EnableCap.Texture2D);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);
            // Lighting is re-enabled only if it was on before this method.
            if (lightingEnabled)
            {
                GL.Enable(EnableCap.Lighting);
            }
            if (!blendingEnabled)
            {
                GL.Disable(EnableCap.Blend);
            }
        }

        /// <summary>
        /// Drops event subscribers, disposes the post-process object and then the base scene.
        /// NeedsToClose subscribers are not removed here.
        /// </summary>
        public override void Dispose()
        {
            // Subscribers are removed before the object is cleared. Otherwise the property setter
            // below would raise PostProcessChanged to them during disposal.
            if(this.PostProcessChanged != null)
            {
                // GetInvocationList returns an array copy, so removing handlers while iterating
                // over it is allowed.
                foreach (EventHandler d in this.PostProcessChanged.GetInvocationList())
                {
                    this.PostProcessChanged -= d;
                }
            }
            if (this.NeedsToLoadInitialState != null)
            {
                foreach (EventHandler d in this.NeedsToLoadInitialState.GetInvocationList())
                {
                    this.NeedsToLoadInitialState -= d;
                }
            }
            if (this.PostProcessObject != null)
            {
                // The object is disposed before the property is cleared, so
                // UpdatePostProcessObject runs with the property already null.
                this.PostProcessObject.Dispose();
                // Clearing through the property runs UpdatePostProcessObject, which outside the
                // preprocessor also requests a redraw.
                this.PostProcessObject = null;
            }

            // The base is disposed last, after the post-process object has been released.
            base.Dispose();
        }
    }
}
