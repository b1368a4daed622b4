/*
 * Serves as the base for OpenGL scenes: it owns an arcball whose rotation changes, like changes to
 * the light position, reach derived classes through OnArcBallRotationMatrixChanged, and it asks
 * hosts to repaint through the RedrawNeeded event raised by InvokeRedraw. Static members hold a
 * control mode and toolbox panel shared by every scene and raise their own change events. Helpers
 * map points onto a sphere, multiply a vector by a flat 4x4 matrix, upload images as GL textures,
 * and paint such a texture as five translucent patches over the view while saving and restoring
 * the GL state they touch. Dispose detaches the arcball handler that the constructor attaches.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using CALMENO.GeometryLibrary;
using AtenaStudio.Utils;
using ColorConverter = System.Windows.Media.ColorConverter;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.PixelFormats;
using AtenaStudio.ObjectModel;
using RennoVex;
using OpenGLControl = AtenaStudio.UserInterface.OpenGLControl;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using AtenaStudio.Graphics.ArcBallRotation;
using AtenaStudio.UserInterface;

namespace AtenaStudio.Graphics
{
	public abstract class Scene : IDisposable
	{
		#region Private methods 

		/// <summary>
		/// Forwards arcball rotation changes to the virtual hook, so derived scenes react without
		/// subscribing to the arcball themselves.
		/// </summary>
		private void arcBall_RotationMatrixChanged(object sender,EventArgs e)
		{
            OnArcBallRotationMatrixChanged();
		}		
		#endregion

		#region Public properties and methods ************************************
		/// <summary>
		/// Background colours for active and inactive scenes, each paired with an inverted variant
		/// (white with black, light gray with dark gray).
		/// </summary>
		public static readonly System.Drawing.Color BackgroundColorActive = System.Drawing.Color.White;
		public static readonly System.Drawing.Color BackgroundColorActiveInverted = System.Drawing.Color.Black;

		public static readonly System.Drawing.Color BackgroundColorNonActive = System.Drawing.Color.LightGray;
		public static readonly System.Drawing.Color BackgroundColorNonActiveInverted= System.Drawing.Color.DarkGray;

		/// <summary>
		/// Overlay colours use alpha 70 of 255 (about 27 percent opacity) for the selection and
		/// zoom rectangles and 100 (about 39 percent) for the drag rectangle.
		/// </summary>
		public static readonly  Color4 SelectionRectangleColor  = (Color4)System.Drawing.Color.FromArgb(70, System.Drawing.Color.Blue);
		public static readonly  Color4 ZoomRectangleColor = (Color4)System.Drawing.Color.FromArgb(70, System.Drawing.Color.Green);
		public static readonly  Color4 DragRectangleColor = (Color4)System.Drawing.Color.FromArgb(100, System.Drawing.Color.Black);
		
		/// <summary>
		/// Static, so one control mode is shared by all scenes; the setter raises
		/// ControlModeChanged only when the value actually changes, with a null sender because no
		/// instance owns the value.
		/// </summary>
		private static SceneControlMode controlMode = SceneControlMode.None;
		public static event EventHandler ControlModeChanged;
		public static SceneControlMode ControlMode
		{
			get { return controlMode; }
			set
			{
				if ( controlMode != value)
				{
					controlMode = value;
					if(ControlModeChanged != null) ControlModeChanged(null, EventArgs.Empty);
				}	
			}
		}

		/// <summary>
		/// Works like ControlMode: one panel for all scenes, with ToolboxPanelChanged raised only
		/// on a real change and with a null sender.
		/// </summary>
		private static StructureToolboxPanel toolboxPanel = StructureToolboxPanel.None;
		public static event EventHandler ToolboxPanelChanged;
		public static StructureToolboxPanel ToolboxPanel
		{
			get { return toolboxPanel; }
			set
			{
				if ( toolboxPanel != value)
				{
					toolboxPanel = value;
					if(ToolboxPanelChanged != null) ToolboxPanelChanged(null, EventArgs.Empty);
				}
			}
		}


		/// <summary>
		/// The arcball starts with a 640 by 480 size; it is created with the field so the
		/// constructor can subscribe to it straight away.
		/// </summary>
		protected ArcBallRotation.Arcball arcBall = new ArcBallRotation.Arcball(640, 480, false);



        private IntPtr windowHandle;
		public IntPtr WindowHandle	{ get{ return this.windowHandle;} }


		/// <summary>
		/// The window handle is only stored; the scene starts inactive and subscribes to arcball
		/// rotation changes, which Dispose undoes.
		/// </summary>
		public Scene(IntPtr windowHandle)
		{
			this.windowHandle = windowHandle;
            IsActive = false;
            arcBall.RotationMatrixChanged += arcBall_RotationMatrixChanged;
		}

		public event EventHandler RedrawNeeded;

		public ArcBallRotation.Arcball ArcBall
		{
			get { return this.arcBall; }
		}

        /// <summary>
        /// Changing the light runs the same hook as an arcball rotation, so derived scenes
        /// recompute light and view together; setting an equal value does nothing.
        /// </summary>
        protected Vector4 lightPosition;
        public Vector4 LightPosition
        {
            get { return this.lightPosition;  }
            set
            {
                if ( this.lightPosition != value)
                {
                    this.lightPosition = value;
                    this.OnArcBallRotationMatrixChanged();
                }
            }
        }


		public bool IsActive { get; set; }
		public bool DrawTrackBall { get; set; }


		/// <summary>
		/// Passes the projection straight to the arcball; if the arcball raises its rotation event,
		/// the change reaches OnArcBallRotationMatrixChanged through the subscribed handler.
		/// </summary>
		public void SetPredefinedProjection(CcPredefinedProjection projection)
		{
			arcBall.SetPredefinedProjection(projection);
		}

		protected virtual void OnArcBallRotationMatrixChanged() { }

		protected virtual void OnRedrawNeeded()
		{
			if(RedrawNeeded != null) RedrawNeeded(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises RedrawNeeded while a wait cursor is shown, unless dontShowWaitCursor is set; then
		/// the using block gets null, which C# allows and simply skips disposing.
		/// </summary>
		public virtual void InvokeRedraw(bool forceToRedraw = true, bool dontShowWaitCursor = false)
		{
			using(WaitCursor wait = dontShowWaitCursor ? null : new WaitCursor())
			{
				OnRedrawNeeded();
			}
		}

		public abstract void Draw();
		
	
		#region Helper methods

		
		/// <summary>
		/// Scales the input by 10 and lifts it onto a sphere of radius 10 on the negative z side.
		/// Example: x 0.3, y 0.4 become 3 and 4, length2 is 25, so Z is -sqrt(75), about -8.66. At
		/// or beyond the rim, as with x 1, y 0 (length2 100), Z is 0 while X and Y keep their
		/// scaled values; W stays 0.
		/// </summary>
		public static Vector4 MapPointToSphere(float x, float y)
		{
			//Ok, let's do the math - we find the projection of the x and y co-ordinate on the sphere
			//to do this, we assume a sphere of radius 10

			x *= 10.0f;
			y *= 10.0f;

			// ok, let's calculate the length of the vector and it's projection onto the xy-plane
			float length2 = x * x + y * y;
			Vector4 point = Vector4.Zero;

			point.X = x;
			point.Y = y;

			// if we are outside the ball
			if (length2 >= 100.0f)
			{
				// z = 0 ; we are on the edge of the ball
				point.Z = 0.0f;
			}
			else
			{
				// we are inside the ball and can safely calculate z
				point.Z = -(float)Math.Sqrt(100.0f - length2);
			}

			return point;
		}



		/// <summary>
		/// Multiplies the vector by a 16-element matrix read row by row: each output component is
		/// the dot product of one run of four entries (0 to 3 for X, 4 to 7 for Y, and so on) with
		/// the input. With 1,0,0,0, 0,1,0,0, 0,0,1,0, 0,0,0,1 the output equals the input. A matrix
		/// taken from OpenGL, which stores columns first, therefore acts here as its transpose.
		/// </summary>
		protected void TransformVector(Vector4 vector, float[] transformMatrix, out Vector4 transformedVector)
		{
			transformedVector = Vector4.Zero;
			transformedVector.X = transformMatrix[0]*vector.X + 
								  transformMatrix[1]*vector.Y + 
								  transformMatrix[2]*vector.Z + 
								  transformMatrix[3]*vector.W;
          
			transformedVector.Y = transformMatrix[4]*vector.X + 
								  transformMatrix[5]*vector.Y + 
								  transformMatrix[6]*vector.Z + 
								  transformMatrix[7]*vector.W;

			transformedVector.Z = transformMatrix[8]*vector.X + 
								  transformMatrix[9]*vector.Y + 
								  transformMatrix[10]*vector.Z + 
								  transformMatrix[11]*vector.W;

			transformedVector.W = transformMatrix[12]*vector.X + 
								  transformMatrix[13]*vector.Y + 
								  transformMatrix[14]*vector.Z + 
								  transformMatrix[15]*vector.W;
		}



        /// <summary>
        /// Texture names for the overlay images; 0 means none has been created yet, since
        /// GL.GenTexture does not hand out 0.
        /// </summary>
        protected int trialTextureHandler = 0;
        protected int trialInversionTextureHandler = 0;
        protected int demoTextureHandler = 0;
        protected int demoInversionTextureHandler = 0;


        /// <summary>
        /// Loads an image as RGBA bytes, fades its alpha, uploads it as a 2D texture and returns
        /// the new texture name, which the caller must delete; the image size comes back through
        /// the out parameters. Resource paths must be absolute URIs for
        /// Application.GetResourceStream; other paths are read as files.
        /// </summary>
        protected int loadTexture(string uriPath, bool isResourceTexture, double transparencyCoefficient, out int imageWidth, out int imageHeight)
        {
            Image<Rgba32> img = null;
            if (isResourceTexture)
            {
                img = Image.Load<Rgba32>(Application.GetResourceStream(new Uri(uriPath, UriKind.Absolute)).Stream);
                // Resource images are flipped both vertically and horizontally, which together
                // equal a 180 degree turn; file images are not flipped.
                img.Mutate(x => x.Flip(FlipMode.Vertical));
                img.Mutate(x => x.Flip(FlipMode.Horizontal));                
            }
            else
                img = Image.Load<Rgba32>(uriPath);

            imageWidth = img.Width;
            imageHeight = img.Height;
            
            // Rgba32 takes four bytes per pixel, so the buffer holds exactly width times height
            // pixels, row after row.
            byte[] pixelBytes = new byte[4 * img.Width * img.Height];
            img.CopyPixelDataTo(pixelBytes);

            // Every fourth byte is alpha and is scaled by 1 minus the coefficient: with 0.3, alpha
            // 255 becomes 178 after truncation. Coefficients of 1 or more skip the loop and leave
            // alpha as loaded.
            if (transparencyCoefficient < 1.0)
            {
                for (int i = 3; i < pixelBytes.Length; i += 4)
                    pixelBytes[i] = (byte)(pixelBytes[i] * (1.0-transparencyCoefficient));
            }

            int handle = GL.GenTexture();
			// Unit 0 is made active and the texture bound only for setup; filtering is nearest and
			// wrapping repeats, and only level 0 is uploaded, which is why the minification filter
			// must not use mipmaps.
			GL.ActiveTexture(TextureUnit.Texture0);
			GL.BindTexture(TextureTarget.Texture2D, handle);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)All.Nearest);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)All.Nearest);

			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.Repeat);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.Repeat);
			GL.TexImage2D(TextureTarget.Texture2D,0,PixelInternalFormat.Rgba,img.Width,img.Height,0, PixelFormat.Rgba,PixelType.UnsignedByte, pixelBytes);
            // Binding texture 0 afterwards keeps later drawing from picking up this image.
            GL.BindTexture(TextureTarget.Texture2D, 0);

            return handle;
        }
        /// <summary>
        /// Draws the texture five times over the control in window pixels, four small corner
        /// patches and one large centre patch, blended by alpha. The GL state it changes is put
        /// back afterwards, so it can run in the middle of a scene draw.
        /// </summary>
        protected void drawTrialOrDemoTexture(int texture, int controlWidth, int controlHeight)
        {
            // The current enable flags are read first so that only those this method changed are
            // set back at the end.
            var wasDepthTestEnabled = GL.IsEnabled(EnableCap.DepthTest);
            var wasLightingEnabled = GL.IsEnabled(EnableCap.Lighting);
            var wasBlendEnabled = GL.IsEnabled(EnableCap.Blend);

            if (wasDepthTestEnabled)
                GL.Disable(EnableCap.DepthTest);

            if (wasLightingEnabled)
                GL.Disable(EnableCap.Lighting);

            if (!wasBlendEnabled)
                GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

            // Both matrices are pushed and reset; the orthographic projection maps x 0 to width
            // and y 0 to height with y growing downwards, so vertices are window pixels from the
            // top-left, and z 0, used by Vertex2, lies inside the -1 to 1 depth range.
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(0.0, (double)controlWidth, (double)controlHeight, 0.0, 1.0, -1.0);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            GL.LoadIdentity();
            // AllAttribBits saves texture, blend and colour state so PopAttrib undoes the changes
            // made below.
            GL.PushAttrib(AttribMask.AllAttribBits);

            GL.Enable(EnableCap.Texture2D);
            GL.BindTexture(TextureTarget.Texture2D, texture);
            GL.Color4(1.0f, 1.0f, 1.0f, 1.0f);


            // Patches are placed at integer fractions of the control size; for 800 by 600 this
            // first, top-left patch spans 40,30 to 200,150.
            System.Drawing.Point topLeftPoint = new System.Drawing.Point(controlWidth / 20, controlHeight / 20);
            System.Drawing.Point bottomRightPoint = new System.Drawing.Point(controlWidth / 4, controlHeight / 4);

            const int TEXTURE_WIDTH = 1;
            const int TEXTURE_HEIGHT = 1;
            GL.Begin(PrimitiveType.Quads);
            // Texture coordinates fall from 1 at the left edge to 0 at the right and from 1 at the
            // top to 0 at the bottom; every quad below uses the same vertex order.
            GL.TexCoord2(TEXTURE_WIDTH, TEXTURE_HEIGHT); GL.Vertex2(topLeftPoint.X, topLeftPoint.Y);
            GL.TexCoord2(TEXTURE_WIDTH, 0.0f); GL.Vertex2(topLeftPoint.X, bottomRightPoint.Y);
            GL.TexCoord2(0.0f, 0.0f); GL.Vertex2(bottomRightPoint.X, bottomRightPoint.Y);
            GL.TexCoord2(0.0f, TEXTURE_HEIGHT); GL.Vertex2(bottomRightPoint.X, topLeftPoint.Y);
            GL.End();

            // Bottom-left patch: 40,450 to 200,570 for 800 by 600.
            topLeftPoint = new System.Drawing.Point( controlWidth / 20, 3 * controlHeight / 4);
            bottomRightPoint = new System.Drawing.Point(controlWidth / 4, 19   * controlHeight / 20);

            GL.Begin(PrimitiveType.Quads);
            GL.TexCoord2(TEXTURE_WIDTH, TEXTURE_HEIGHT); GL.Vertex2(topLeftPoint.X, topLeftPoint.Y);
            GL.TexCoord2(TEXTURE_WIDTH, 0.0f); GL.Vertex2(topLeftPoint.X, bottomRightPoint.Y);
            GL.TexCoord2(0.0f, 0.0f); GL.Vertex2(bottomRightPoint.X, bottomRightPoint.Y);
            GL.TexCoord2(0.0f, TEXTURE_HEIGHT); GL.Vertex2(bottomRightPoint.X, topLeftPoint.Y);
            GL.End();

            // Centre patch covering the middle half in each direction: 200,150 to 600,450 for 800
            // by 600.
            topLeftPoint = new System.Drawing.Point(controlWidth / 4, controlHeight /4);
            bottomRightPoint = new System.Drawing.Point(3 * controlWidth / 4, 3 * controlHeight / 4);

            GL.Begin(PrimitiveType.Quads);
            GL.TexCoord2(TEXTURE_WIDTH, TEXTURE_HEIGHT); GL.Vertex2(topLeftPoint.X, topLeftPoint.Y);
            GL.TexCoord2(TEXTURE_WIDTH, 0.0f); GL.Vertex2(topLeftPoint.X, bottomRightPoint.Y);
            GL.TexCoord2(0.0f, 0.0f); GL.Vertex2(bottomRightPoint.X, bottomRightPoint.Y);
            GL.TexCoord2(0.0f, TEXTURE_HEIGHT); GL.Vertex2(bottomRightPoint.X, topLeftPoint.Y);
            GL.End();

            // Bottom-right patch: 600,450 to 760,570 for 800 by 600.
            topLeftPoint = new System.Drawing.Point(3 * controlWidth / 4, 3 * controlHeight / 4);
            bottomRightPoint = new System.Drawing.Point(19 * controlWidth / 20, 19 * controlHeight / 20);

            GL.Begin(PrimitiveType.Quads);
            GL.TexCoord2(TEXTURE_WIDTH, TEXTURE_HEIGHT); GL.Vertex2(topLeftPoint.X, topLeftPoint.Y);
            GL.TexCoord2(TEXTURE_WIDTH, 0.0f); GL.Vertex2(topLeftPoint.X, bottomRightPoint.Y);
            GL.TexCoord2(0.0f, 0.0f); GL.Vertex2(bottomRightPoint.X, bottomRightPoint.Y);
            GL.TexCoord2(0.0f, TEXTURE_HEIGHT); GL.Vertex2(bottomRightPoint.X, topLeftPoint.Y);
            GL.End();

            // Top-right patch: 600,30 to 760,150 for 800 by 600.
            topLeftPoint = new System.Drawing.Point(3 * controlWidth / 4, controlHeight / 20);
            bottomRightPoint = new System.Drawing.Point(19 * controlWidth / 20, controlHeight / 4);

            GL.Begin(PrimitiveType.Quads);
            GL.TexCoord2(TEXTURE_WIDTH, TEXTURE_HEIGHT); GL.Vertex2(topLeftPoint.X, topLeftPoint.Y);
            GL.TexCoord2(TEXTURE_WIDTH, 0.0f); GL.Vertex2(topLeftPoint.X, bottomRightPoint.Y);
            GL.TexCoord2(0.0f, 0.0f); GL.Vertex2(bottomRightPoint.X, bottomRightPoint.Y);
            GL.TexCoord2(0.0f, TEXTURE_HEIGHT); GL.Vertex2(bottomRightPoint.X, topLeftPoint.Y);
            GL.End();

            GL.Disable(EnableCap.Texture2D);
            GL.Disable(EnableCap.Blend);

            // Pops run in reverse order of the pushes: attributes, then the modelview matrix, then
            // the projection matrix, ending in modelview mode.
            GL.PopAttrib();
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);

            if (wasLightingEnabled)
                GL.Enable(EnableCap.Lighting);
            if (!wasBlendEnabled)
                GL.Disable(EnableCap.Blend);
            if (wasDepthTestEnabled)
                GL.Enable(EnableCap.DepthTest);
        }
        
		#endregion
		#region Dispose   ********************************************************

		/// <summary>
		/// Detaches the handler added in the constructor; derived scenes that override Dispose
		/// should call this base method.
		/// </summary>
		public virtual void Dispose() 
		{ 
			arcBall.RotationMatrixChanged-=arcBall_RotationMatrixChanged;
		}

		#endregion
		#endregion
	}
}
